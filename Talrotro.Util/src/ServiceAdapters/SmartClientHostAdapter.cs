namespace Talrotro.Util.ServiceAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using NLog;
    using Talrotro.SmartClient.Hosting;
    using Talrotro.Util.Messaging;

    /// <summary>
    /// A tool's end of the terminal UI host ("SmartClient"). The cookie the host hands the tool in
    /// CreateRootElement carries encoded Messages both ways. Host messages reach the sinks on the
    /// given synchronization context: infrastructure messages carry a lifecycle command
    /// (UserInterfaceHostMessages.ReservedKeyCommand*), application messages go to the message sink.
    /// The host's requests are answered through their correlator, the request's header.
    /// </summary>
    public class SmartClientHostAdapter
    {
        /// <summary>The ReservedKeyServiceRequest value of RunMacro; the macro name is the ReservedKeyServiceMessage.</summary>
        public static readonly string ServiceRequestRunMacro = "RunMacro";

        private delegate bool LifecycleCall(IUserInterfaceHostEventSink sink, object correlator, IDictionary<string, string> args);

        /// <summary>Each command key with its sink call; the call's result answers a request.</summary>
        private static readonly KeyValuePair<string, LifecycleCall>[] LifecycleCalls = new[]
        {
            Call(UserInterfaceHostMessages.ReservedKeyCommandInitialize, (s, c, a) => { s.OnInitialize(a); return true; }),
            Call(UserInterfaceHostMessages.ReservedKeyCommandActivate, (s, c, a) => { s.OnActivateRequested(c, a); return true; }),
            Call(UserInterfaceHostMessages.ReservedKeyCommandDeactivate, (s, c, a) => { s.OnDeactivateRequested(a); return true; }),
            Call(UserInterfaceHostMessages.ReservedKeyCommandFinalize, (s, c, a) => { s.OnFinalize(a); return true; }),
            Call(UserInterfaceHostMessages.ReservedKeyCommandRequestApplicationClose, (s, c, a) => s.OnApplicationCloseRequested(c, a)),
            Call(UserInterfaceHostMessages.ReservedKeyCommandRequestClose, (s, c, a) => { s.OnRemoteCloseRequested(c, a); return true; }),
            Call(UserInterfaceHostMessages.ReservedKeyCommandDisplayHelp, (s, c, a) => { s.OnDisplayHelp(a); return true; }),
        };

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        private readonly IUserInterfaceHostCookie _host;
        private readonly SynchronizationContext _context;
        private readonly IUserInterfaceHostEventSink _hostSink;
        private readonly IMessageServiceEventSink _messageSink;
        private readonly MessageSerializerJSON<Message> _json = new MessageSerializerJSON<Message>();
        private readonly MessageSerializerXML<Message> _xml = new MessageSerializerXML<Message>();

        public SmartClientHostAdapter(object cookie)
            : this(cookie, null, null, null) { }

        public SmartClientHostAdapter(object cookie, SynchronizationContext context, IUserInterfaceHostEventSink hostSink)
            : this(cookie, context, hostSink, null) { }

        public SmartClientHostAdapter(object cookie, SynchronizationContext context, IUserInterfaceHostEventSink hostSink,
                                      IMessageServiceEventSink messageSink)
        {
            _host = (IUserInterfaceHostCookie)cookie;
            _context = context;
            _hostSink = hostSink;
            _messageSink = messageSink;
            InitializationParameters = new Dictionary<string, string>(_host.Parameters ?? new Dictionary<string, string>());
            _host.Connect(OnHostMessage);
        }

        public IDictionary<string, string> InitializationParameters { get; private set; }

        /// <summary>
        /// Raised on the tool's context for a host message in an encoding other than the Message encodings, with
        /// its encoding, schema and bytes.
        /// </summary>
        public event Action<int, string, byte[]> MessageReceived;

        public void SendOnewayMessage(IDictionary<string, string> message, bool isApplicationMessage)
        {
            Send(Message.CreateOnewayMessage(message, isApplicationMessage));
        }

        public void SendResponseMessage(object correlator, IDictionary<string, string> message)
        {
            Send(Message.CreateResponseMessage(message, (MessageHeader)correlator));
        }

        /// <summary>Asks the host to close the tool's window.</summary>
        public void Close(bool force)
        {
            SendOnewayMessage(new Dictionary<string, string>
                {
                    { UserInterfaceHostMessages.ReservedKeyCommandClose, Flag(force) }
                }, false);
        }

        /// <summary>Asks the host to run a macro in the Office application the tool works in.</summary>
        public void RunMacro(string macroName)
        {
            SendOnewayMessage(new Dictionary<string, string>
                {
                    { UserInterfaceHostMessages.ReservedKeyServiceRequest, ServiceRequestRunMacro },
                    { UserInterfaceHostMessages.ReservedKeyServiceMessage, macroName }
                }, false);
        }

        private void Send(Message message)
        {
            _host.Send(MessageHeader.MESSAGE_ENCODING_JSON, _json.Encode(message));
        }

        /// <summary>
        /// Runs on the host's thread. A message the tool has no sink or command for is logged and
        /// dropped; if it is a request, the host gets a failure answer.
        /// </summary>
        private void OnHostMessage(int encoding, string schema, byte[] bytes)
        {
            Action<int, string, byte[]> raw = MessageReceived;
            if (raw != null && encoding != MessageHeader.MESSAGE_ENCODING_JSON && encoding != MessageHeader.MESSAGE_ENCODING_XML)
            {
                Deliver(null, () => { raw(encoding, schema, bytes); return true; });
                return;
            }
            Message message = null;
            try
            {
                if (encoding == MessageHeader.MESSAGE_ENCODING_JSON)
                    message = _json.Decode(bytes);
                else if (encoding == MessageHeader.MESSAGE_ENCODING_XML)
                    message = _xml.Decode(bytes);
            }
            catch (Exception e)
            {
                LOGGER.WarnException("Undecodable host message", e);
            }
            if (message == null || message.Header == null)
            {
                LOGGER.Warn("Dropped a host message in encoding {0}", encoding);
                return;
            }

            IDictionary<string, string> args = message.Content ?? new Hash();
            MessageHeader request = message.Header.packetType == MessageHeader.MessagePacketType.Request ? message.Header : null;
            if (message.Header.domain == MessageHeader.MessageDomain.Application)
            {
                if (_messageSink != null)
                {
                    // The tool answers application requests itself, with SendResponseMessage.
                    if (request != null)
                        Deliver(null, () => { _messageSink.OnRequestMessageReceived(request, args); return true; });
                    else
                        Deliver(null, () => { _messageSink.OnOnewayMessageReceived(args); return true; });
                    return;
                }
            }
            else
            {
                foreach (KeyValuePair<string, LifecycleCall> call in LifecycleCalls)
                {
                    if (args.ContainsKey(call.Key))
                    {
                        // A tool without a host sink has nothing to veto.
                        Deliver(request, () => _hostSink == null || call.Value(_hostSink, request, args));
                        return;
                    }
                }
            }

            LOGGER.Warn("The tool does not know the host message {0}", string.Join(",", args.Keys));
            if (request != null)
                Answer(request, false);
        }

        /// <summary>
        /// Makes the sink call on the tool's context; its result (or failure) completes an
        /// AsyncResult whose callback answers the request, if there is one to answer.
        /// </summary>
        private void Deliver(MessageHeader answerTo, Func<bool> call)
        {
            AsyncResult<bool> result = new AsyncResult<bool>(Delivered, answerTo);
            SendOrPostCallback run = delegate
            {
                bool answer = false;
                Exception error = null;
                try { answer = call(); }
                catch (Exception e) { error = e; }
                if (error == null)
                    result.SetAsCompleted(answer, false);
                else
                    result.SetAsCompleted(error, false);
            };
            if (_context != null)
                _context.Post(run, null);
            else
                run(null);
        }

        private void Delivered(IAsyncResult asyncResult)
        {
            bool answer = false;
            try
            {
                answer = ((AsyncResult<bool>)asyncResult).EndInvoke();
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("The tool failed on a host message", e);
            }
            MessageHeader request = (MessageHeader)asyncResult.AsyncState;
            if (request != null)
                Answer(request, answer);
        }

        private void Answer(MessageHeader request, bool success)
        {
            SendResponseMessage(request, new Dictionary<string, string>
                {
                    { UserInterfaceHostMessages.ReservedKeySuccess, Flag(success) }
                });
        }

        private static string Flag(bool value)
        {
            return value ? UserInterfaceHostMessages.ReservedValueTrue : UserInterfaceHostMessages.ReservedValueFalse;
        }

        private static KeyValuePair<string, LifecycleCall> Call(string key, LifecycleCall call)
        {
            return new KeyValuePair<string, LifecycleCall>(key, call);
        }
    }
}
