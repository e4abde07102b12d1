/*
 * Hosts the navigation task pane in a tool window docked beside the Excel window whose handle
 * comes from the base class, and can swap its content to a data transparency view. On load it
 * reads the Excel parameters, builds the NavigationTaskpane, starts window attachment through
 * TaskpaneWindowLocator and wires a NavigationContainerController whose scrolling events drive a
 * scrollbar navigator. Excel notifications arrive as string arrays through AsyncInvokeAction and
 * are forwarded to the controller. A window move is either snapped back, accepted as the result of
 * tiling, or treated as a manual move that cancels tiling, and the flags _locationLocker,
 * _isInTilingMode and _isTilingSender carry that state from Tiling to the LocationChanged handler.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Talrotro.OfficeTools.CLRHost;
using Talrotro.OfficeTools.WindowsDocking;
using Talrotro.OfficeTools.Transparency;
using System.Drawing;

using System.Runtime.InteropServices.ComTypes;
using Talrotro.Util;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

using Logger = NLog.Logger;
using NLog;

namespace Talrotro.OfficeTools.NavigationTaskpane.WinForm
{
    public class NavigationContainer : ToolBase, IDualContainer
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        #region Constants
        /// <summary>
        /// Metric index passed to GetSystemMetrics for the height of the virtual screen, used to
        /// tell whether the window fits below its attached position.
        /// </summary>
        private const int SM_CYVIRTUALSCREEN = 79;
        #endregion

        #region Fields
        /// <summary>
        /// While true, every move is undone in the LocationChanged handler; it is cleared when the
        /// window would run past the bottom of the virtual screen or when tiling starts.
        /// </summary>
        private bool _locationLocker = true;
        private bool _isInTilingMode = false;
        /// <summary>
        /// Set by Tiling so the move caused by the tiling itself is absorbed by one LocationChanged
        /// call instead of being read as a manual move.
        /// </summary>
        private bool _isTilingSender = false;
        private IntPtr _excelHandle;
        private double _excelVersion;
        private Point _originalLocation;
        private string _initialExcelAddress;
        private string _cookie;
        private TaskpaneWindowLocator _taskpaneWindowLocator;
        private IScrollable _scrollbarNavigator;
        private NavigationContainerController _containerController;
        private NavigationTaskpane _navigationTaskpaneHost;

        private TransparencyTool _transparencyTool;
        private TaskpaneHostContext _taskpaneHostContext;

        private System.ComponentModel.IContainer components;
        #endregion

        #region Ctor
        public NavigationContainer()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void NavigationContainer_Load(object sender, EventArgs e)
        {
            // Must run first: it fills _cookie, _excelVersion and _excelHandle, which the taskpane
            // and the window locator below are built from.
            GetExcelParameters(_parameters);

            _navigationTaskpaneHost = new NavigationTaskpane(_cookie, Tiling, UnTiling);
            _navigationTaskpaneHost.Dock = DockStyle.Fill;
            _navigationTaskpaneHost.OnDataTransparencyCall += _navigationTaskpaneHost_OnDataTransparencyCall;

            // Needs the taskpane already built, because attachment adds it to the controls and
            // creates the controller that reports addresses to it.
            DoTaskPaneAttachment();

            _originalLocation = Location;

            // Read after attachment has started so the pane gets the direction chosen by the
            // locator.
            _navigationTaskpaneHost.NavPaneController.TilingDirection = _taskpaneWindowLocator.TilingDirection;
        }

        private void _navigationTaskpaneHost_OnDataTransparencyCall(object sender, DataTransparencyCallEventArgs e)
        {
            // Ensures the transparency tool exists and is the shown content before the request is
            // passed on to it.
            GetTransparencyContent();
            _transparencyTool.NpActivateAction(e.BDHFormula, e.FiscalPeriod, e.Value);
        }

        private void NavigationContainer_FormClosed(object sender, FormClosedEventArgs e)
        {
            EventsUnregistration();
        }

        private void NavigationContainer_LocationChanged(object sender, EventArgs e)
        {
            // Locked: put the window back where it was when attachment started and ignore the
            // move.
            if(_locationLocker)
            {
                Location = _originalLocation;
                return;
            }

            // Any accepted move detaches the controller's scrolling handler, so scroll requests no
            // longer reach the scrollbar navigator.
            EventsUnregistration();

            // First move after Tiling: consume the flag and keep tiling mode.
            if (_isTilingSender)
            {
                _isTilingSender = false;
                return;
            }
            // A later move while tiled is a manual move, so tiling is cancelled and the tooltip
            // and IsTiled of the pane are reset to the untiled state.
            if (_isInTilingMode)
            {
                _isInTilingMode = false;
                _navigationTaskpaneHost.SetToolTipUntilingMessage();
                _navigationTaskpaneHost.IsTiled = false;
            }

            // Re-checks whether tiling is possible from the new position and enables or disables
            // the tile button to match.
            DoTilingValidation();

            _navigationTaskpaneHost.NavPaneController.TilingDirection = _taskpaneWindowLocator.TilingDirection;
        }

        private void _taskpaneWindowLocator_OnWinAttachmentReady(object sender, AttachmentEventArgs e)
        {
            Size = e.Size;
            Location = e.Location;

            // Example: with a 1080-pixel virtual screen, Y at 600 and height 612, only 480 pixels
            // remain below, less than 612, so the lock is lifted and the window may be moved.
            if (Win32ApiImports.GetSystemMetrics(SM_CYVIRTUALSCREEN) - Location.Y < Size.Height)
                _locationLocker = false;

            _scrollbarNavigator = new ScrollbarNavigator(_taskpaneWindowLocator.ScrollbarParent,
                                                         _taskpaneWindowLocator.HscrollbarHandle);
            // Subscribed only here, so the size and location changes applied above are not handled
            // as moves.
            LocationChanged += NavigationContainer_LocationChanged;
        }

        private void _containerController_OnScrollingRequired(object sender, ControllerNavigationEventArgs e)
        {
            // Each move scrolls one step right; a zero or negative count does nothing.
            for(int i = 0; i < e.NumberOfMoves; i++)
                _scrollbarNavigator.ScrollRight();
        }

        private void _newController_OnTerminalOffline(object sender, EventArgs e)
        {
            MessageBox.Show(Properties.Resources.LoginMsgCaption + Environment.NewLine +
                            Properties.Resources.LoginMsg, Properties.Resources.LoginMsgCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        private void _containerController_OnExcelAddressChanged(object sender, ControllerAddressEventArgs e)
        {
            _navigationTaskpaneHost.NavPaneController.AnchorSecurityAddress = e.ExcelAddress;
        }

        private void transparencyTool_OnCloseButtonClicked(object sender, EventArgs e)
        {
            RevertToNavPaneSetting();
        }
        #endregion

        #region Instance Methods
        /// <summary>
        /// Creates the transparency tool on first use and reuses it afterwards, then makes its main
        /// panel the shown content unless the data transparency view is already active.
        /// </summary>
        private void GetTransparencyContent()
        {
            if (_transparencyTool == null)
            {
                _transparencyTool = new TransparencyTool();
                _transparencyTool.OnCloseButtonClicked += transparencyTool_OnCloseButtonClicked;
                // Force _transparencyTool's handle to be created before it is used.
                IntPtr transparencyToolHandle = _transparencyTool.Handle;
                _transparencyTool.SetNavPaneUIVisibility(true);
            }
            // Setting ContentControl also switches the context to DataTransparency, so a second
            // call does not replace the panel again.
            if (_taskpaneHostContext != TaskpaneHostContext.DataTransparency)
            {
                Text = "Talrotro Data Transparency";
                ContentControl = _transparencyTool.MainPanel;
            }
        }

        /// <summary>
        /// The context is set after ContentControl because its setter always marks
        /// DataTransparency; swapping the two lines would leave the context wrong.
        /// </summary>
        private void RevertToNavPaneSetting()
        {
            ContentControl = _navigationTaskpaneHost;
            Text = "Talrotro Navigation";
            _taskpaneHostContext = TaskpaneHostContext.NavigationPane;
        }

        private void InitializeHelpModule()
        {
        }

        private void DoTilingValidation()
        {
            if (!_taskpaneWindowLocator.DoTilingValidation())
            {
                _navigationTaskpaneHost.DisableTiling();
                return;
            }
            _navigationTaskpaneHost.EnableTiling();
        }

        private void DoTaskPaneAttachment()
        {
            // Passes this form's handle and current size so the locator can place the form next to
            // the Excel window.
            _taskpaneWindowLocator = new TaskpaneWindowLocator(_excelVersion, _excelHandle, Handle, Size, Height, Width);

            // The handler is attached before attachment starts so a ready notification raised
            // during DoTaskPaneAttachment is not missed.
            _taskpaneWindowLocator.OnWinAttachmentReady += _taskpaneWindowLocator_OnWinAttachmentReady;
            _taskpaneWindowLocator.DoTaskPaneAttachment();
        
            Controls.Add(_navigationTaskpaneHost);
            InitController();
        }
        private void InitController()
        {
            // The controller takes the locator's scrollbar navigator, so it can only be created
            // after the locator.
            _containerController = new NavigationContainerController(_cookie, Location, Size, _taskpaneWindowLocator.ScrollbarNavigator);

            _containerController.OnExcelAddressChanged += this._containerController_OnExcelAddressChanged;
            _containerController.OnScrollingRequired += this._containerController_OnScrollingRequired;
        }
        private void GetExcelParameters(string[] parameters)
        {
            _excelHandle = _hwndOwner;
            // An empty first parameter leaves the address, cookie and version unset. Index 0 is
            // the address, 1 the cookie and 3 the version; example: "14.0" gives the first digit
            // run "14", so the version is 14.
            if (parameters[0].Length > 0)
            {
                _initialExcelAddress = parameters[0];
                _cookie = parameters[1];
                var match = Regex.Match(parameters[3], @"(\d+)");
                _excelVersion = Convert.ToInt32(match.Value);
            }
        }
     
        private void EventsUnregistration()
        {
			_containerController.OnScrollingRequired -= _containerController_OnScrollingRequired;
			_containerController.OnScrollingRequired -= _containerController_OnScrollingRequired;
		}

        /// <summary>
        /// Called through the taskpane's tile button. Unlocks the window and marks the next move as
        /// self-caused before asking the locator to tile, so the LocationChanged handler keeps
        /// tiling mode for that move.
        /// </summary>
        public void Tiling()
        {
            _isInTilingMode = true;
            _isTilingSender = true;
            _locationLocker = false;
            _taskpaneWindowLocator.DoTiling();
            EventsUnregistration();
        }

        /// <summary>
        /// Only clears the mode flag; the lock and sender flags are left as they are.
        /// </summary>
        public void UnTiling()
        {
            _isInTilingMode = false;
            _taskpaneWindowLocator.DoUnTiling();
        }
        #endregion

        /// <summary>
        /// parameters[0] names the notification and the rest are its values; any exception, such as
        /// a bad index or number, is logged and not rethrown to the caller.
        /// </summary>
        public override void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters)
        {
            try
            {
                switch (parameters[0])
                {
                    case "VisibleChanged":
                        if (parameters[1] == "False")
                        {
                            Close();
                            EventsUnregistration();
                        }
                        break;

                    case "SheetDeactivate":
                        // Set before the controller call because SheetSelectionChange scrolls from
                        // this column.
                        _containerController.LastVisibleColumn = Convert.ToInt32(parameters[2]);
                        _containerController.SheetDeactivate(parameters[1]);
                        // Kept so SwitchContent can refresh the transparency view for the new
                        // address.
                        _initialExcelAddress = parameters[1];
                        if (_taskpaneHostContext == TaskpaneHostContext.DataTransparency)
                        {
                           SwitchContent();
                        }
                        break;

                    case "ExcelSelectedRangeAddress":
                        _containerController.LastVisibleColumn = Convert.ToInt32(parameters[2]);
                        _containerController.SheetSelectionChange(parameters[1]);
                        _initialExcelAddress = parameters[1];
                        _navigationTaskpaneHost.NavPaneController.MoveFocus();
                        if (_taskpaneHostContext == TaskpaneHostContext.DataTransparency)
                        {
                            SwitchContent();
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                LOGGER.ErrorException("Failed To Load required container parameters from Excel", ex);
            }
        }

        /// <summary>
        /// The getter returns the shown control, or null when there is none. The setter always
        /// marks the context as DataTransparency, whatever control is set.
        /// </summary>
        public Control ContentControl
        {
            get
            {
                if(Controls!= null)
                    if (Controls.Count > 0)
                       return Controls[0];
                return null;
            }
            set
            {
                Controls.Clear();
                Controls.Add(value);
                _taskpaneHostContext = TaskpaneHostContext.DataTransparency;
            }
        }

        /// <summary>
        /// Makes sure the transparency view is shown, then refreshes it with the cookie and the
        /// last address received from Excel.
        /// </summary>
        public void SwitchContent()
        {
            GetTransparencyContent();
            _transparencyTool.Cookie = _cookie;
            _transparencyTool.NpActivateAction(_initialExcelAddress);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationContainer));
            this.SuspendLayout();
            // 
            // NavigationContainer
            // 
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(284, 612);
            this.DoubleBuffered = true;
            this.HelpButton = false;
            this.Name = "NavigationContainer";
            this.Text = "Talrotro";
            this.Load += new System.EventHandler(this.NavigationContainer_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NavigationContainer_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
