// Stands in for the terminal UI host's ("SmartClient") window around a tool it starts with
// CreateRootElement(cookie): the host's lifecycle calls, the tool's Close, and messages typed on stdin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Talrotro.SmartClient.Hosting;
using Message = Talrotro.Util.Messaging.Message;
using Talrotro.Util.ServiceAdapters;

namespace Talrotro.Start
{
    /// <summary>
    /// Shows a tool's WinForms content. The host initializes the tool on load and activates it when shown;
    /// the close box asks the tool (application close request); a close, the tool's or an approved one,
    /// deactivates and finalizes the tool first. Lines on stdin: "oneway k=v ..." and "request k=v ..."
    /// send application messages, a lifecycle word sends its command.
    /// </summary>
    class SmartClientWindow : Form
    {
        /// <summary>Lifecycle words: the command key, and whether it goes as a request.</summary>
        static readonly Dictionary<string, KeyValuePair<string, bool>> Commands = new Dictionary<string, KeyValuePair<string, bool>>
        {
            { "activate", new KeyValuePair<string, bool>(UserInterfaceHostMessages.ReservedKeyCommandActivate, true) },
            { "deactivate", new KeyValuePair<string, bool>(UserInterfaceHostMessages.ReservedKeyCommandDeactivate, false) },
            { "finalize", new KeyValuePair<string, bool>(UserInterfaceHostMessages.ReservedKeyCommandFinalize, false) },
            { "help", new KeyValuePair<string, bool>(UserInterfaceHostMessages.ReservedKeyCommandDisplayHelp, false) },
            { "close", new KeyValuePair<string, bool>(UserInterfaceHostMessages.ReservedKeyCommandRequestClose, true) },
            { "quit", new KeyValuePair<string, bool>(UserInterfaceHostMessages.ReservedKeyCommandRequestApplicationClose, true) },
        };

        readonly SmartClientHost _host;
        readonly SynchronizationContext _ui;
        Message _applicationClose;
        bool _closing;

        /// <summary>createContent gets the cookie and returns what the tool's WPF window would wrap.</summary>
        public static Form Open(string title, IDictionary<string, string> parameters, Func<object, Control> createContent)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            SmartClientHost host = new SmartClientHost(parameters) { Output = Console.Out };
            return new SmartClientWindow(title, host, createContent(host));
        }

        SmartClientWindow(string title, SmartClientHost host, Control content)
        {
            _host = host;
            _ui = SynchronizationContext.Current;
            Text = title;
            ClientSize = content.Size;
            content.Dock = DockStyle.Fill;
            Controls.Add(content);
            host.MessageReceived += message => _ui.Post(delegate { OnToolMessage(message); }, null);
            new Thread(ReadCommands) { IsBackground = true }.Start();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Dictionary<string, string> initialize = new Dictionary<string, string>(_host.Parameters);
            initialize[UserInterfaceHostMessages.ReservedKeyCommandInitialize] = "";
            _host.SendOneway(initialize, false);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Command("activate");
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!_closing)
            {
                e.Cancel = true;
                Command("quit");
            }
            base.OnFormClosing(e);
        }

        void OnToolMessage(Message message)
        {
            string success;
            if (message.Content.ContainsKey(UserInterfaceHostMessages.ReservedKeyCommandClose)
                || (message.Equals(_applicationClose)
                    && message.Content.TryGetValue(UserInterfaceHostMessages.ReservedKeySuccess, out success)
                    && success == UserInterfaceHostMessages.ReservedValueTrue))
            {
                if (_closing)
                    return;
                _closing = true;
                Command("deactivate");
                Command("finalize");
                _ui.Post(delegate { Close(); }, null);
            }
        }

        void Command(string word)
        {
            KeyValuePair<string, bool> command = Commands[word];
            Dictionary<string, string> content = new Dictionary<string, string> { { command.Key, "" } };
            if (!command.Value)
                _host.SendOneway(content, false);
            else if (word == "quit")
                _applicationClose = _host.SendRequest(content, false);
            else
                _host.SendRequest(content, false);
        }

        void ReadCommands()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    _ui.Post(delegate { Typed(words); }, null);
            }
        }

        void Typed(string[] words)
        {
            if (words[0] == "oneway")
                _host.SendOneway(Program.Pairs(words.Skip(1)), true);
            else if (words[0] == "request")
                _host.SendRequest(Program.Pairs(words.Skip(1)), true);
            else if (Commands.ContainsKey(words[0]))
                Command(words[0]);
            else
                Console.Error.WriteLine("host: oneway k=v ... | request k=v ... | " + string.Join(" | ", Commands.Keys));
        }
    }
}
