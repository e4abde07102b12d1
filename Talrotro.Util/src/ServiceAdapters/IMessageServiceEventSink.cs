namespace Talrotro.Util.ServiceAdapters
{
    using System.Collections.Generic;

    /// <summary>
    /// Application messages from the host. A request is answered with
    /// SmartClientHostAdapter.SendResponseMessage and the correlator given here.
    /// </summary>
    public interface IMessageServiceEventSink
    {
        void OnOnewayMessageReceived(IDictionary<string, string> onewayMessage);

        void OnRequestMessageReceived(object requestCorrelator, IDictionary<string, string> requestMessage);
    }
}
