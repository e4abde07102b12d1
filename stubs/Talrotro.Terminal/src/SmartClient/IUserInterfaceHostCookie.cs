// Stands in for the terminal UI host's ("SmartClient") cookie: the object the host hands a tool in
// CreateRootElement(object cookie). Messages cross it as encoded Talrotro.Util.Messaging.Message
// bytes, tagged with MessageHeader.MESSAGE_ENCODING_JSON or MESSAGE_ENCODING_XML.
using System.Collections.Generic;

namespace Talrotro.SmartClient.Hosting
{
    /// <summary>Called by the host for each message it sends to the tool; the schema names the message's kind.</summary>
    public delegate void HostMessageHandler(int encoding, string schema, byte[] message);

    public interface IUserInterfaceHostCookie
    {
        /// <summary>The parameters the host started the tool with.</summary>
        IDictionary<string, string> Parameters { get; }

        /// <summary>The tool's end registers here to receive the host's messages.</summary>
        void Connect(HostMessageHandler receiver);

        /// <summary>The tool sends a message to the host.</summary>
        void Send(int encoding, byte[] message);
    }
}
