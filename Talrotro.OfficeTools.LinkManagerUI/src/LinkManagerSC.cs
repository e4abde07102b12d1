/*
 * Connects the link manager control to a smart-client host. CreateRootElement builds the control
 * and a SmartClientHostAdapter, and copies the host's initialization parameters into
 * ApplicationProperties.GlobalProperties. Text the control emits is wrapped under the key
 * "Message" and sent to the host, either one-way or as a reply to a correlator. Messages and
 * requests from the host are unwrapped and handed to the control. Close requests from the host are
 * checked against the "InProcessOfQuitting" flag, which the control sets when it begins quitting,
 * and otherwise against the control's own quit approval.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using Talrotro.Util.ServiceAdapters;
using Talrotro.OfficeTools.LinkManagerUI.Models;

namespace Talrotro.OfficeTools.LinkManagerUI {
    class LinkManagerSC : IDisposable, IUserInterfaceHostEventSink, IMessageServiceEventSink {
        private LinkManagerUI _linkManagerUI;
        private string _lastMessageCookie = "";
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the instance built by the last CreateRootElement call; each call replaces it.
        /// </summary>
        private static LinkManagerSC _linkManagerSC = null;
        private readonly SmartClientHostAdapter _smartClientHostAdapter;

        /// <summary>
        /// This is the entry point to your SmartClient.
        /// </summary>
        public static UIElement CreateRootElement(object cookie) {
            // The constructor creates both the control and the host adapter, so the returned
            // element is ready to send and receive once this returns.
            _linkManagerSC = new LinkManagerSC(cookie);

            LOGGER.Debug("CreateRootElement()");
            return _linkManagerSC._linkManagerUI;
        }

        /// <summary>
        /// This is invoked when we recieve message from linkmanager UI
        /// </summary>
        private void OnSmartClientMessage(int enc, string schema, byte[] msg) {
            // Only the schema is kept; the payload is always decoded as UTF-8, whatever enc says.
            _lastMessageCookie = schema;
            this._linkManagerUI.OFC_IncomingMessage(System.Text.Encoding.UTF8.GetString(msg));
        }

        public LinkManagerSC(object smartClientCookie) {
            // The control is built before the adapter so the event subscriptions below have a
            // target.
            this._linkManagerUI = new LinkManagerUI();
            // The adapter receives this object as both of its event sinks, and the current
            // SynchronizationContext, which is captured here on the constructing thread.
            this._smartClientHostAdapter = new SmartClientHostAdapter(smartClientCookie, SynchronizationContext.Current, this, this);
            foreach (string key in _smartClientHostAdapter.InitializationParameters.Keys) {
                // Host parameters overwrite any existing global entry with the same key.
                ApplicationProperties.GlobalProperties[key] = _smartClientHostAdapter.InitializationParameters[key];
            }
            this._linkManagerUI.OFC_OutgoingMessage += onMessageFromLinkmanagerToSC;
            this._linkManagerUI.OFC_IncomingResponseMessage += onResponseFromLinkManagerToSC;
            this._linkManagerUI.OFC_QuitApplication += OFC_QuitApplication;
            this._smartClientHostAdapter.MessageReceived += OnSmartClientMessage;
        }

        public void onMessageFromLinkmanagerToSC(string _inputString) {
            // Null or empty output is dropped rather than sent as an empty message.
            if (string.IsNullOrEmpty(_inputString))
                return;

            var messageArgs = new Dictionary<string, string>
            {
                { "Message", _inputString }
             };
            this._smartClientHostAdapter.SendOnewayMessage(messageArgs, true);
        }

        /// <summary>
        /// The correlator is passed back unchanged so the host can match this reply to its earlier
        /// request.
        /// </summary>
        public void onResponseFromLinkManagerToSC(object correlator, string _inputString) {
            if (string.IsNullOrEmpty(_inputString))
                return;

            var messageArgs = new Dictionary<string, string>
            {
                { "Message", _inputString }
             };
            this._smartClientHostAdapter.SendResponseMessage(correlator, messageArgs);
        }

        public void OFC_QuitApplication() {
            LOGGER.Debug("OFC_QuitApplication()");
            // Closes the host connection; this is the final step of the control's quit sequence.
            this._smartClientHostAdapter.Close(true);
        }

        public void Dispose() {
            LOGGER.Debug("Dispose()");
        }

        public void OnOnewayMessageReceived(IDictionary<string, string> onewayMessage) {
            try {
                // A payload without a "Message" key throws KeyNotFoundException, which is logged
                // here rather than raised to the host.
                this._linkManagerUI.OFC_IncomingMessage(onewayMessage["Message"]);
            } catch (Exception e) {
                LOGGER.ErrorException("OnOnewayMessageReceived " + onewayMessage.ToString(), e);
            }
        }

        public void OnRequestMessageReceived(object requestCorrelator, IDictionary<string, string> requestMessage) {
            try {
                this._linkManagerUI.OFC_IncomingRequestMessage(requestCorrelator, requestMessage["Message"]);
            } catch (Exception e) {
                LOGGER.ErrorException("OnRequestMessageReceived " + requestMessage.ToString(), e);
            }
        }

        /// <summary>
        /// Reads the flag the control writes when quitting starts. A stored value of true or "True"
        /// counts as set; a missing key counts as not quitting.
        /// </summary>
        private bool InProcessOfQuitting {
            get {
                object retVal = null;
                if (ApplicationProperties.GlobalProperties.TryGetValue("InProcessOfQuitting", out retVal)) {
                    return Convert.ToBoolean(retVal);
                }
                return false;
            }
        }

        public bool OnApplicationCloseRequested(object requestCorrelator, IDictionary<string, string> args) {
            bool retCode = true;
            // Once quitting has begun, the close is approved at once without asking the user
            // again.
            if (this.InProcessOfQuitting)
                return true;
            try {
                if (!this._linkManagerUI.OFC_ApproveQuitApplication()) {
                    retCode = false;
                }
            } catch (Exception e) {
                LOGGER.ErrorException("OnRemoteCloseRequested", e);
            }
            return retCode;
        }

        public void OnRemoteCloseRequested(object requestCorrelator, IDictionary<string, string> args) {
            try {
                if (this.InProcessOfQuitting)
                    return;
                // Unlike OnApplicationCloseRequested, an approved remote close does not just
                // return true: it starts the control's own quit sequence, which ends by closing
                // the adapter.
                if (this._linkManagerUI.OFC_ApproveQuitApplication()) {
                    this._linkManagerUI.onQuitApplication();
                }
            } catch (Exception e) {
                LOGGER.ErrorException("OnRemoteCloseRequested", e);
            }
        }

        public void OnActivateRequested(object requestCorrelator, IDictionary<string, string> args) {
            LOGGER.Debug("OnActivateRequested:" + args.ToString());
        }

        public void OnDeactivateRequested(IDictionary<string, string> args) {
            LOGGER.Debug("OnDeactivateRequested:" + args.ToString());
        }

        public void OnDisplayHelp(IDictionary<string, string> args) {
            LOGGER.Debug("OnDisplayHelp:" + args.ToString());
        }

        public void OnInitialize(IDictionary<string, string> args) {
        }

        public void OnFinalize(IDictionary<string, string> args) {
            LOGGER.Debug("OnFinalize:" + args.ToString());
        }
    }
}
