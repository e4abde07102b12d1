// Stands in for the terminal's UI host ("SmartClient"): the host side of the cookie that a tool gets in
// CreateRootElement(object cookie). It hands the tool the parameters it was given, records (and prints, when
// Output is set) what the tool sends, and sends messages, requests and lifecycle commands in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrotro.Util.Messaging;

namespace Talrotro.SmartClient.Hosting
{
    public class SmartClientHost : IUserInterfaceHostCookie
    {
        private readonly MessageSerializerJSON<Message> _json = new MessageSerializerJSON<Message>();
        private readonly List<Message> _received = new List<Message>();
        private HostMessageHandler _tool;

        public SmartClientHost(IDictionary<string, string> parameters)
        {
            Parameters = new Dictionary<string, string>(parameters);
        }

        public IDictionary<string, string> Parameters { get; private set; }

        /// <summary>Where the host prints the messages that cross it; null prints nothing.</summary>
        public TextWriter Output { get; set; }

        /// <summary>Raised on the tool's thread for each message the tool sends.</summary>
        public event Action<Message> MessageReceived;

        /// <summary>Everything the tool has sent, in order.</summary>
        public Message[] Received
        {
            get { lock (_received) return _received.ToArray(); }
        }

        void IUserInterfaceHostCookie.Connect(HostMessageHandler receiver)
        {
            _tool = receiver;
        }

        void IUserInterfaceHostCookie.Send(int encoding, byte[] message)
        {
            if (encoding != MessageHeader.MESSAGE_ENCODING_JSON)
            {
                Print("host: dropped a message in encoding " + encoding);
                return;
            }
            Message received = _json.Decode(message);
            lock (_received) _received.Add(received);
            Print("tool -> host", received);
            Action<Message> handler = MessageReceived;
            if (handler != null) handler(received);
        }

        public Message SendOneway(IDictionary<string, string> content, bool isApplication)
        {
            return Deliver(Message.CreateOnewayMessage(content, isApplication));
        }

        /// <summary>The answer comes back through ResponseTo(the returned request).</summary>
        public Message SendRequest(IDictionary<string, string> content, bool isApplication)
        {
            return Deliver(Message.CreateRequestMessage(content, isApplication));
        }

        public Message ResponseTo(Message request)
        {
            return Received.LastOrDefault(m => m.Header.packetType == MessageHeader.MessagePacketType.Response && m.Equals(request));
        }

        private Message Deliver(Message message)
        {
            if (_tool == null)
                throw new InvalidOperationException("No tool is connected to the host");
            Print("host -> tool", message);
            _tool(MessageHeader.MESSAGE_ENCODING_JSON, typeof(Message).FullName, _json.Encode(message));
            return message;
        }

        /// <summary>Sends a message that is no Message, in its own encoding and schema.</summary>
        public void SendRaw(int encoding, string schema, byte[] message)
        {
            if (_tool == null)
                throw new InvalidOperationException("No tool is connected to the host");
            Print("host -> tool: " + schema + " in encoding " + encoding);
            _tool(encoding, schema, message);
        }

        private void Print(string direction, Message message)
        {
            Print(string.Format("{0}: {1} {2} {3}", direction, message.Header.domain, message.Header.packetType,
                string.Join(" ", message.Content.Select(kv => kv.Key + "=" + kv.Value))));
        }

        private void Print(string line)
        {
            TextWriter output = Output;
            if (output != null)
                lock (output) output.WriteLine(line);
        }
    }
}
