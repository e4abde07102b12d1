/*
 * Declares the component's message contract: events for outgoing messages, quit requests and
 * correlated responses, and bool-returning methods that receive plain messages, correlated
 * requests and quit approvals.
 */
namespace Talrotro.OfficeTools.LinkManagerUI
{
    public delegate void OFC_IncomingResponseMessageHandler(object requestCorrelator, string message);
    public delegate void OFC_OutgoingMessageHandler(string message);
    public delegate void OFC_QuitApplicationHandler();

    public interface OFC_MessagingInterface
    {
        event OFC_OutgoingMessageHandler OFC_OutgoingMessage;
        event OFC_QuitApplicationHandler OFC_QuitApplication;
        event OFC_IncomingResponseMessageHandler OFC_IncomingResponseMessage;

        bool OFC_IncomingMessage(string message);
        bool OFC_IncomingRequestMessage(object requestCorrelator, string message);
        bool OFC_ApproveQuitApplication();
    }
}
