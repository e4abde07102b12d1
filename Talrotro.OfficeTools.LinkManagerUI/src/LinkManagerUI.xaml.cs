/*
 * Runs the link manager's WPF page. It hosts a navigation frame driven by MainPageViewModel and
 * passes messages between the host and MessageProcessorViewModel, re-raising the processor's
 * outgoing messages, responses and quit requests as its own events for the host side. Both view
 * models share one DataMonitor, which decides whether quitting is safe and records whether the
 * user has interacted with the form. Quitting runs in a fixed order: helper tasks are stopped, the
 * quitting flag is set locally and globally, the host is notified and a closing page is shown. A
 * background thread then finishes outstanding tasks and raises OFC_QuitApplication.
 */
using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.Views;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;
using NLog;
using NLog.Config;
using NLog.Targets;
using Talrotro.OfficeTools.LinkManagerUI.Utils;

namespace Talrotro.OfficeTools.LinkManagerUI {
    public partial class LinkManagerUI : UserControl, OFC_MessagingInterface {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        private MainPageViewModel mainViewModel;

        /*
         * Clients that would like to get their hands at the data managed by this,
         * may do so.  But they must never attempt to instantiate one, or assign a field with it.
         */
        private DataMonitor _dataMonitor = null;
        /// <summary>
        /// Created on the first read, so the two reads in the constructor share one instance.
        /// </summary>
        public DataMonitor dataMonitor {
            get {
                if (_dataMonitor == null) {
                    _dataMonitor = new DataMonitor();
                }
                return _dataMonitor;
            }
            set {
                if (_dataMonitor != null) {
                    _dataMonitor = value;
                }
                else {
                    throw new InvalidOperationException("Cannot inject new DataMonitor after it was initialized!");
                }
            }
        }
        private MessageProcessorViewModel _msgProc;
        /// <summary>
        /// Backing field for InProcessOfQuitting; set only when a quit handler is subscribed.
        /// </summary>
        private bool _Quitting = false;
        /// <summary>
        /// Built as a field initializer, so NLog is reconfigured before the constructor body runs.
        /// </summary>
        private readonly NLogConfig _nLogConfig = new NLogConfig();
        /// <summary>
        /// Parent window of this control's HWND. It is set on Loaded and used as the owner of the
        /// quit confirmation box; it stays Zero until then.
        /// </summary>
        private IntPtr handleOfComponentWindow = IntPtr.Zero;
        private IntPtr _hostWindow = IntPtr.Zero;
        public LinkManagerUI() {
            // Must come first, because _mainFrame is created by the XAML.
            this.InitializeComponent();
            this._mainFrame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;

            this.mainViewModel = new MainPageViewModel();

            this.mainViewModel.dataMonitor = dataMonitor;
            this.mainViewModel.PopView += onQuitApplication;
            this.mainViewModel.ApproveQuitApplication += this.OFC_ApproveQuitApplication;

            this.mainViewModel.NavigateToPage += NavigateToPage;
            this.mainViewModel.NavigatePageBack += NavigatePageBack;
            // Called only after the navigation handlers are attached, so the initial page reaches
            // _mainFrame.
            this.mainViewModel.prepareInitialView();

            this._msgProc = new MessageProcessorViewModel(dataMonitor);
            this._msgProc.OFC_OutgoingMessage += this.onOutgoingMessage;
            this._msgProc.OFC_IncomingResponseMessage += this.onIncomingResponseMessage;
            this._msgProc.OFC_QuitApplication += this.callQuitApplication;
        }

        /// <summary>
        /// Searches depth-first with an explicit stack. Descent stops at every UserControl: one
        /// that implements IAnimatedEntryExitPage is returned, and one that does not is skipped
        /// with its subtree. Returns null when none is found.
        /// </summary>
        public IAnimatedEntryExitPage findAnimatedExitEntryPageInVisualTree(DependencyObject root) {
            System.Collections.Generic.Stack<DependencyObject> stack = new System.Collections.Generic.Stack<DependencyObject>();
            stack.Push(root);
            while (stack.Count > 0) {
                DependencyObject t = stack.Pop();
                if (t is UserControl) {
                    if (t is IAnimatedEntryExitPage) {
                        return (IAnimatedEntryExitPage)t;
                    }
                }
                else {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(t); i++) {
                        stack.Push(VisualTreeHelper.GetChild(t, i));
                    }
                }
            }
            return null;
        }

        public void NavigateToPage(ViewModelBase newVM) {
            ContentPage pgNew = new ContentPage(newVM);
            bool AnimationRequired = false;
            if (_mainFrame.Content != null) {
                // Assumes the frame only ever holds ContentPage instances, which is what this
                // method navigates to.
                ContentPage pgCurrent = (ContentPage)_mainFrame.Content;
                IAnimatedEntryExitPage animatedPage = findAnimatedExitEntryPageInVisualTree(pgCurrent.myContent);
                if (animatedPage != null) {
                    AnimationRequired = true;
                    // With an animated page, navigation happens only in the callback after the
                    // exit animation, so the old page stays visible until then.
                    animatedPage.DoExitAnimation(() => {
                        this._mainFrame.Navigate(pgNew);
                    });
                }
            }
            if (!AnimationRequired) {
                this._mainFrame.Navigate(pgNew);
            }
        }

        public void NavigatePageBack() {
            bool AnimationRequired = false;
            if (_mainFrame.Content != null) {
                ContentPage pgCurrent = (ContentPage)_mainFrame.Content;
                IAnimatedEntryExitPage animatedPage = this.findAnimatedExitEntryPageInVisualTree(pgCurrent.myContent);
                if (animatedPage != null) {
                    AnimationRequired = true;
                    animatedPage.DoExitAnimation(() => {
                        // NavigationService.GoBack throws InvalidOperationException when there is
                        // no back entry.
                        this._mainFrame.NavigationService.GoBack();
                    });
                }
            }
            if (!AnimationRequired) {
                this._mainFrame.NavigationService.GoBack();
            }
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e) {
            dataMonitor.AdvanceAllStatusesForDebugging();
        }

        public event OFC_OutgoingMessageHandler OFC_OutgoingMessage;

        public void onOutgoingMessage(string msg) {
            // Copying the delegate first means an unsubscribe between the check and the call
            // cannot cause a null call; with no subscribers, the message is dropped.
            OFC_OutgoingMessageHandler evt = this.OFC_OutgoingMessage;
            if (evt != null)
                evt(msg);
        }

        public event OFC_IncomingResponseMessageHandler OFC_IncomingResponseMessage;

        public void onIncomingResponseMessage(object correlator, string msg) {
            OFC_IncomingResponseMessageHandler evt = this.OFC_IncomingResponseMessage;
            if (evt != null)
                evt(correlator, msg);
        }

        public event OFC_QuitApplicationHandler OFC_QuitApplication;

        public void callQuitApplication() {
            this.onQuitApplication();
        }

        public void ForceQuit() {
            OFC_QuitApplicationHandler quitApplicationHandler = this.OFC_QuitApplication;
            if (quitApplicationHandler != null) {
                // Runs only when a quit handler is subscribed. The handler is then called
                // directly, without waiting for closeOutstandingTasks.
                this._msgProc.KillExcelZombies(true);
                quitApplicationHandler();
            }
        }

        public void onQuitApplication(params object[] paramList) {
            // Helper tasks are stopped even when no quit handler is subscribed.
            HelperTaskDispatcher.Terminate();
            OFC_QuitApplicationHandler quitApplicationHandler = this.OFC_QuitApplication;
            if (quitApplicationHandler != null) {
                this.InProcessOfQuitting = true;
                // The global flag lets LinkManagerSC answer later close requests at once, without
                // asking again.
                ApplicationProperties.GlobalProperties.AddOrUpdate("InProcessOfQuitting", true, (key, oldValue) => {
                    return true;
                });
                // The host is told that finalization has started before the closing page appears.
                onOutgoingMessage("onLinkManagerFinalization");
                ClosingLinkManagerViewModel closeLinkManagerViewModel = new ClosingLinkManagerViewModel();
                // The closing page can skip the wait for outstanding tasks by calling ForceQuit.
                closeLinkManagerViewModel.QuitApplicationDirectly += ForceQuit;
                NavigateToPage(closeLinkManagerViewModel);
                // Waiting for outstanding tasks runs off the UI thread, so the closing page keeps
                // rendering; the quit handler is therefore called on this background thread.
                new System.Threading.Thread(new System.Threading.ThreadStart(() => {
                    this._msgProc.closeOutstandingTasks();
                    quitApplicationHandler();
                })).Start();
            }
        }

        public bool InProcessOfQuitting {
            get {
                return this._Quitting;
            }
            set {
                this._Quitting = value;
            }
        }

        public IntPtr HostWindow {
            get { return this._hostWindow; }
            set { _hostWindow = value; }
        }

        public bool OFC_ApproveQuitApplication() {
            // When DataMonitor reports a safe quit, no dialog is shown.
            if (dataMonitor.MayQuitSafely) {
                return true;
            }
            else {
                // A system-modal OK/Cancel box with a warning icon. Only OK approves; Cancel or
                // closing the box returns false.
                uint flags = Win32Imports.MB_OKCANCEL | Win32Imports.MB_ICONWARNING | Win32Imports.MB_SYSTEMMODAL;
                string body = "Some updates are still unresolved or in-progress.\nDo you really want to quit?";
                string title = "Confirmation";
                if (Win32Imports.MessageBox(handleOfComponentWindow, body, title, flags) == Win32Imports.IDOK) {
                    return true;
                }
            }
            return false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // PresentationSource is null when the control is not connected to a window, in which
            // case the owner handle stays Zero.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null) {
                var hwnd = source.Handle;
                this.handleOfComponentWindow = Win32Imports.GetParent(hwnd);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Any click or key press in the form counts as the user working in it, which stops the
        /// automatic close on completion.
        /// </summary>
        private void UserControl_PreviewInput(object sender, RoutedEventArgs e) {
            dataMonitor.UserHasEngagedTheForm = true;
        }

        public bool OFC_IncomingMessage(string message) {
            // Empty messages are ignored. The result is always true, whether or not the processor
            // recognised the command.
            if (message.Length > 0) {
                if (this._msgProc.OFC_IncomingMessage(message)) {
                    Console.WriteLine("<<" + message + "<<");
                }
                else {
                    Console.WriteLine("................Unknown command!");
                }
            }
            return true;
        }

        public bool OFC_IncomingRequestMessage(object requestCorrelator, string message) {
            if (message.Length > 0) {
                // Unlike OFC_IncomingMessage, this returns true only when the processor accepts
                // the request; an empty or unknown request returns false.
                if (this._msgProc.OFC_IncomingRequestMessage(requestCorrelator, message)) {
                    Console.WriteLine("<<" + message + "<<");
                    return true;
                }
                else {
                    Console.WriteLine("................Unknown command!");
                }
            }
            return false;
        }
    }
}
