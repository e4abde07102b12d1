using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using Talrotro.OfficeTools.WindowsDocking;
using Talrotro.OfficeTools.WPF.Controls;
using Talrotro.Util;

namespace Talrotro.OfficeTools.NavigationTaskpane.WPF
{
    /// <summary>
    /// The navigation pane's view (WPF) for the security in the anchor cell. The view is built on first
    /// use of Control; every use of WPF types sits in NavigationTaskpaneView, so that the controller
    /// itself also loads where WPF cannot (Mono), and Control is then null.
    /// </summary>
    public class NavigationTaskpaneController : IDisposable
    {
        private readonly NavigationTaskpaneMode _mode;
        private readonly string _cookie;
        private UIElement _view;
        private bool _viewUnavailable;
        private TilingDirection _tilingDirection;
        private ExcelAddress _anchorSecurityAddress;

        public delegate void OnTerminalOfflineHandler(object sender, EventArgs e);
        public event OnTerminalOfflineHandler OnTerminalOffline;

        public delegate void OnDataTransparencyCallHandler(object sender, DataTransparencyCallEventArgs e);
        public event OnDataTransparencyCallHandler OnDataTransparencyCall;

        public NavigationTaskpaneController(NavigationTaskpaneMode mode, string cookie)
        {
            _mode = mode;
            _cookie = cookie;
        }

        public UIElement Control
        {
            get
            {
                if (_view == null && !_viewUnavailable)
                {
                    try
                    {
                        _view = CreateView();
                    }
                    catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
                    {
                        // WPF's assemblies are not there.
                        _viewUnavailable = true;
                    }
                }
                return _view;
            }
        }

        public TilingDirection TilingDirection
        {
            set
            {
                _tilingDirection = value;
                if (_view != null)
                    UpdateView();
            }
        }

        /// <summary>
        /// The cell whose security the pane shows. The pane's data comes from the terminal, so an
        /// offline terminal is reported instead.
        /// </summary>
        public ExcelAddress AnchorSecurityAddress
        {
            set
            {
                _anchorSecurityAddress = value;
                if (BrowserSettings.IsTerminalOffline())
                {
                    if (OnTerminalOffline != null)
                        OnTerminalOffline(this, EventArgs.Empty);
                    return;
                }
                if (_view != null)
                    UpdateView();
            }
        }

        /// <summary>
        /// Puts the keyboard focus in the pane's search box.
        /// </summary>
        public void MoveFocus()
        {
            if (_view != null)
                FocusView();
        }

        public void Dispose()
        {
            _view = null;
            OnTerminalOffline = null;
            OnDataTransparencyCall = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private UIElement CreateView()
        {
            var view = new NavigationTaskpaneView(_mode);
            view.DataTransparencyRequested += (sender, e) =>
            {
                // The pane asks where the anchor cell's figure comes from.
                if (OnDataTransparencyCall != null && _anchorSecurityAddress != null)
                    OnDataTransparencyCall(this, new DataTransparencyCallEventArgs("=" + _anchorSecurityAddress, "", ""));
            };
            view.Show(_anchorSecurityAddress, _tilingDirection);
            return view;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateView()
        {
            ((NavigationTaskpaneView)_view).Show(_anchorSecurityAddress, _tilingDirection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FocusView()
        {
            ((NavigationTaskpaneView)_view).FocusSearch();
        }
    }
}
