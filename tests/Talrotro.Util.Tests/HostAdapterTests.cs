/*
 * Drives SmartClientHostAdapter from the host side with SmartClientHost, which sends commands,
 * requests and raw payloads and records what the adapter sends back. Lifecycle commands are not
 * run at once: the adapter posts them to the SynchronizationContext it was given, so they reach
 * the tool only when QueuedContext.Run drains its queue on the test thread. Application messages
 * go to the IMessageServiceEventSink. A request is answered by passing its correlator back to
 * SendResponseMessage, and the host then finds that reply with ResponseTo. Tool records each
 * callback's name and the context it ran under, so both order and placement can be checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Talrotro.SmartClient.Hosting;
using Talrotro.Util.Messaging;
using Talrotro.Util.ServiceAdapters;
using Xunit;
using K = Talrotro.Util.ServiceAdapters.UserInterfaceHostMessages;

namespace Talrotro.Util.Tests
{
    // The SmartClient host adapter, against the host stand-in.
    public class HostAdapterTests
    {
        [Fact]
        public void ToolGetsItsParametersAndTheLifecycleCallsOnItsContext()
        {
            // This dictionary is what the host hands over at startup, and the adapter exposes it
            // as InitializationParameters.
            var host = new SmartClientHost(new Dictionary<string, string> { { "ChartNumber", "3" } });
            var ui = new QueuedContext();
            // With ApproveClose false, OnApplicationCloseRequested refuses, and the host later
            // sees that refusal as a false success value.
            var tool = new Tool { ApproveClose = false };
            var adapter = new SmartClientHostAdapter(host, ui, tool);
            Assert.Equal("3", adapter.InitializationParameters["ChartNumber"]);

            // Each command is a one-entry dictionary keyed by a reserved command key; some go as
            // one-way messages, others as requests that expect a reply. With false as the second
            // argument the dictionary is taken as a host command rather than an application
            // message.
            host.SendOneway(Command(K.ReservedKeyCommandInitialize), false);
            host.SendRequest(Command(K.ReservedKeyCommandActivate), false);
            host.SendOneway(Command(K.ReservedKeyCommandDisplayHelp), false);
            host.SendRequest(Command(K.ReservedKeyCommandRequestClose), false);
            Message close = host.SendRequest(Command(K.ReservedKeyCommandRequestApplicationClose), false);
            host.SendOneway(Command(K.ReservedKeyCommandDeactivate), false);
            host.SendOneway(Command(K.ReservedKeyCommandFinalize), false);
            // Nothing has reached the tool yet, because every callback is still waiting in the
            // queued context.
            Assert.Empty(tool.Calls);

            // Run executes the posted callbacks in arrival order with ui as the current context,
            // so each callback records ui.
            ui.Run();
            Assert.Equal(new[] { "OnInitialize", "OnActivateRequested", "OnDisplayHelp", "OnRemoteCloseRequested",
                                 "OnApplicationCloseRequested",
                                 "OnDeactivateRequested", "OnFinalize" }, tool.Calls);
            Assert.All(tool.Contexts, c => Assert.Same(ui, c));
            // The reply to the application-close request carries the tool's refusal under the
            // success key.
            Assert.Equal(K.ReservedValueFalse, host.ResponseTo(close).Content[K.ReservedKeySuccess]);
        }

        [Fact]
        public void MessagesGoBothWaysAndARequestIsAnsweredThroughItsCorrelator()
        {
            var host = new SmartClientHost(new Dictionary<string, string>());
            var tool = new Tool();
            // Tool serves as both sinks. With a null context, callbacks run before the host's send
            // returns, so the checks below need no Run.
            tool.Adapter = new SmartClientHostAdapter(host, null, tool, tool);

            // true sends this as an application message, which the host sees as the Application
            // domain in the header.
            tool.Adapter.SendOnewayMessage(new Dictionary<string, string> { { "Message", "setStatus 1" } }, true);
            Message sent = host.Received.Single();
            Assert.Equal(MessageHeader.MessageDomain.Application, sent.Header.domain);
            Assert.Equal("setStatus 1", sent.Content["Message"]);

            host.SendOneway(new Dictionary<string, string> { { "Message", "addShape 7" } }, true);
            Assert.Equal("addShape 7", tool.Oneways.Single()["Message"]);

            // The adapter hands the request's correlator to the tool, whose handler replies
            // through SendResponseMessage; the host pairs that reply with the request.
            Message request = host.SendRequest(new Dictionary<string, string> { { "Message", "status?" } }, true);
            Assert.Equal("re: status?", host.ResponseTo(request).Content["Message"]);

            // A message in another encoding is no Message: it reaches the tool's raw handler with its schema.
            string raw = null;
            tool.Adapter.MessageReceived += (encoding, schema, bytes) => raw = schema + ":" + System.Text.Encoding.UTF8.GetString(bytes);
            // The raw payload reaches MessageReceived with its schema and bytes and does not touch
            // the one-way sink, so Oneways still has a single entry.
            host.SendRaw(1, "linkmanager", System.Text.Encoding.UTF8.GetBytes("addShape 8"));
            Assert.Equal("linkmanager:addShape 8", raw);
            Assert.Single(tool.Oneways);
        }

        [Fact]
        public void CloseAndRunMacroReachTheHost()
        {
            var host = new SmartClientHost(new Dictionary<string, string>());
            // Even without a context or sinks, the adapter can still send service requests and
            // commands to the host.
            var adapter = new SmartClientHostAdapter(host);

            // RunMacro sends a service request naming the macro, and Close sends a close command
            // with the reserved true value. Received lists both in sending order.
            adapter.RunMacro("IntelliCloneTranspose");
            adapter.Close(true);
            Message[] sent = host.Received;
            Assert.Equal(SmartClientHostAdapter.ServiceRequestRunMacro, sent[0].Content[K.ReservedKeyServiceRequest]);
            Assert.Equal("IntelliCloneTranspose", sent[0].Content[K.ReservedKeyServiceMessage]);
            Assert.Equal(K.ReservedValueTrue, sent[1].Content[K.ReservedKeyCommandClose]);
        }

        [Fact]
        public void AHostRequestTheToolDoesNotKnowIsRefused()
        {
            var host = new SmartClientHost(new Dictionary<string, string>());
            var tool = new Tool();
            tool.Adapter = new SmartClientHostAdapter(host, null, tool, tool);

            // Without the application flag this is read as a host command. The adapter does not
            // know the key as a command, so it replies with a false success and calls no tool
            // method.
            Message request = host.SendRequest(new Dictionary<string, string> { { "Message", "status?" } }, false);
            Assert.Equal(K.ReservedValueFalse, host.ResponseTo(request).Content[K.ReservedKeySuccess]);
            Assert.Empty(tool.Calls);
        }

        /// <summary>
        /// Builds a command dictionary holding the reserved key with an empty value.
        /// </summary>
        static Dictionary<string, string> Command(string key)
        {
            return new Dictionary<string, string> { { key, "" } };
        }

        /// <summary>Holds posted calls until Run, as a UI thread's queue does.</summary>
        class QueuedContext : SynchronizationContext
        {
            /// <summary>
            /// Holds posted callbacks until Run. Send is not overridden, so it keeps the base class
            /// behaviour and does not queue.
            /// </summary>
            readonly Queue<Action> _posted = new Queue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                // Captures the state with the callback so that Run can invoke it later with no
                // arguments.
                _posted.Enqueue(() => d(state));
            }

            public void Run()
            {
                // Makes this context current while draining, then restores the previous one.
                // Because the loop checks the count on each pass, a callback posted during Run
                // also runs in the same drain.
                SynchronizationContext previous = Current;
                SetSynchronizationContext(this);
                while (_posted.Count > 0)
                    _posted.Dequeue()();
                SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Implements the tool side of both sink interfaces and records what arrives.
        /// </summary>
        class Tool : IUserInterfaceHostEventSink, IMessageServiceEventSink
        {
            public SmartClientHostAdapter Adapter;
            public bool ApproveClose = true;
            public readonly List<string> Calls = new List<string>();
            public readonly List<SynchronizationContext> Contexts = new List<SynchronizationContext>();
            public readonly List<IDictionary<string, string>> Oneways = new List<IDictionary<string, string>>();

            /// <summary>
            /// Every lifecycle callback logs its name and the current context, which lets a test
            /// check both the order of calls and the context they ran under.
            /// </summary>
            void Called(string name)
            {
                Calls.Add(name);
                Contexts.Add(SynchronizationContext.Current);
            }

            public void OnInitialize(IDictionary<string, string> args) { Called("OnInitialize"); }
            public void OnActivateRequested(object correlator, IDictionary<string, string> args) { Called("OnActivateRequested"); }
            public void OnDeactivateRequested(IDictionary<string, string> args) { Called("OnDeactivateRequested"); }
            public void OnFinalize(IDictionary<string, string> args) { Called("OnFinalize"); }
            /// <summary>
            /// The returned bool is the tool's answer to an application close request.
            /// </summary>
            public bool OnApplicationCloseRequested(object correlator, IDictionary<string, string> args)
            {
                Called("OnApplicationCloseRequested");
                return ApproveClose;
            }
            public void OnRemoteCloseRequested(object correlator, IDictionary<string, string> args) { Called("OnRemoteCloseRequested"); }
            public void OnDisplayHelp(IDictionary<string, string> args) { Called("OnDisplayHelp"); }

            public void OnOnewayMessageReceived(IDictionary<string, string> message) { Oneways.Add(message); }
            /// <summary>
            /// Replies through the adapter with the same correlator, prefixing re: to the request
            /// text. Adapter must be set before any request arrives.
            /// </summary>
            public void OnRequestMessageReceived(object correlator, IDictionary<string, string> message)
            {
                Adapter.SendResponseMessage(correlator, new Dictionary<string, string> { { "Message", "re: " + message["Message"] } });
            }
        }
    }
}
