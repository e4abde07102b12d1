/*
 * User control shown in the container: a WPF navigation view from NavigationTaskpaneController,
 * hosted through an ElementHost, plus a small tile button. The button toggles between tiled and
 * untiled, calling the tiling and untiling delegates passed in by the container and swapping its
 * tooltip and lock icon. The container drives the button from outside through the public methods,
 * which marshal to the UI thread, and through IsTiled; data transparency requests from the WPF
 * controller are re-raised through this control's own event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Talrotro.OfficeTools.NavigationTaskpane.WPF;
using System.Windows.Forms.Integration;
using System.ComponentModel;

namespace Talrotro.OfficeTools.NavigationTaskpane.WinForm
{
    public class NavigationTaskpane : UserControl
    {
        #region Constructor
        public NavigationTaskpane()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// The delegates are stored before the button is created; the element host is added after
        /// the button, so the button stays on top of the filling host in the z-order.
        /// </summary>
        public NavigationTaskpane(string cookie, Action tiling, Action untiling)
        {
            FireTiling = tiling;
            FireUntiling = untiling;

            InitializeComponent();

		    _navPaneController = new NavigationTaskpaneController(Talrotro.OfficeTools.WPF.Controls.NavigationTaskpaneMode.TaskPane, cookie);
            _navPaneController.OnTerminalOffline += new NavigationTaskpaneController.OnTerminalOfflineHandler(_navPaneController_OnTerminalOffline);
			_navPaneController.OnDataTransparencyCall += new NavigationTaskpaneController.OnDataTransparencyCallHandler(_navPaneController_OnDataTransparencyCall);
     
            _elementHost = new ElementHost();
            _elementHost.Dock = DockStyle.Fill;
            _elementHost.Child = _navPaneController.Control;
            Controls.Add(_elementHost);
        }
        #endregion

        #region Events & Delegates
		public delegate void OnDataTransparencyCallHandler(object sender, DataTransparencyCallEventArgs e);
		public event OnDataTransparencyCallHandler OnDataTransparencyCall;
        #endregion

        #region Fields
        private bool _isTiled = false;
        readonly NavigationTaskpaneController _navPaneController;

        private Action FireTiling;
        private Action FireUntiling;
        private ElementHost _elementHost;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button buttonTile;
        #endregion

        #region Public Methods
		/// <summary>
		/// Each public method runs its worker on the control's thread, using Invoke when called
		/// from another thread, which blocks until the worker has finished.
		/// </summary>
		public void DisableTiling()
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(DisableTilingWorker));
				return;
			}
			DisableTilingWorker();
		}

		public void EnableTiling()
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(EnableTilingWorker));
				return;
			}
			EnableTilingWorker();
		}

		public void SetToolTipUntilingMessage()
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(SetToolTipWorker));
				return;
			}
			SetToolTipWorker();
		}

		public void SetToolTipUntilingIcon()
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(SetToolTipIconWorker));
				return;
			}
			SetToolTipIconWorker();
		}
        #endregion

        #region Instance Methods
        private void EnableTilingWorker()
		{
			buttonTile.Enabled = true;
		}

		private void DisableTilingWorker()
		{
			buttonTile.Enabled = false;
		}

		private void SetToolTipWorker()
		{
			this.toolTip.SetToolTip(buttonTile, WinForm.Properties.Resources.AutoTile);
		}

		private void SetToolTipIconWorker()
		{
			buttonTile.Image = WinForm.Properties.Resources._16x16_lock;
		}

        /// <summary>
        /// Replaces every child of panel with control and makes it visible.
        /// </summary>
        private static void PanelUpdater(Control panel, Control control)
        {
            panel.Controls.Clear();
            panel.Controls.Add(control);
            panel.Controls[panel.Controls.Count - 1].Visible = true;
        }
        protected override void Dispose(bool disposing)
        {
            // Besides the designer components, disposes the WPF controller and each child control,
            // here the element host and the tile button.
            if (disposing && (components != null))
            {
                components.Dispose();
                if (_navPaneController != null)
                {
                    _navPaneController.Dispose();
                }
                foreach (var c in Controls)
                {
                    ((IDisposable)c).Dispose();
                }
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Re-raised with this control as sender.
		/// </summary>
		void _navPaneController_OnDataTransparencyCall(object sender, DataTransparencyCallEventArgs e)
		{
			if (OnDataTransparencyCall != null)
			{
				OnDataTransparencyCall(this, e);
			}
		}

        void _navPaneController_OnTerminalOffline(object sender, EventArgs e)
        {
            MessageBox.Show("Navigation task pane data is not available" + Environment.NewLine + "Please login if you are currently logged off your Talrotro Terminal.", "Navigation task pane data is not available",
                            MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// _isTiled may have been reset by the container through IsTiled after a manual move, so
        /// the next click tiles again. Tiling shows the unlock icon and the untile tooltip;
        /// untiling restores the lock icon and the auto-tile tooltip.
        /// </summary>
        private void buttonTile_Click(object sender, EventArgs e)
        {
            if (!_isTiled)
            {
                _isTiled = true;
                this.toolTip.SetToolTip(buttonTile, WinForm.Properties.Resources.Untile);
                FireTiling();
                buttonTile.Image = WinForm.Properties.Resources._16x16_unlock;
                buttonTile.FlatAppearance.BorderSize = 0;
            }
            else
            {
                _isTiled = false;
                this.toolTip.SetToolTip(buttonTile, WinForm.Properties.Resources.AutoTile);
                FireUntiling();
                buttonTile.Image = WinForm.Properties.Resources._16x16_lock;
                buttonTile.FlatAppearance.BorderSize = 0;
            }
        }
        #endregion

        #region Public Properties
        public Button TileButton
        {
            get { return buttonTile; }
        }

        public NavigationTaskpaneController NavPaneController
        {
            get { return _navPaneController; }
        }
        #endregion

        /// <summary>
        /// Written by the container when a manual move cancels tiling; the button icon is not
        /// changed here.
        /// </summary>
        public bool IsTiled
        {
            get { return _isTiled; }
            set { _isTiled = value; }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonTile = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonTile
            // 
            this.buttonTile.BackColor = System.Drawing.Color.Transparent;
            this.buttonTile.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.buttonTile.FlatAppearance.BorderSize = 0;
            this.buttonTile.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonTile.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonTile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonTile.Image = WinForm.Properties.Resources._16x16_lock;
            this.buttonTile.Location = new System.Drawing.Point(4, 2);
            this.buttonTile.Name = "buttonTile";
            this.buttonTile.Size = new System.Drawing.Size(16, 16);
            this.buttonTile.TabIndex = 7;
            this.buttonTile.UseVisualStyleBackColor = false;
            this.buttonTile.Click += new System.EventHandler(this.buttonTile_Click);
            // 
            // NavigationTaskpane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.buttonTile);
            this.DoubleBuffered = true;
            this.Name = "NavigationTaskpane";
            this.Size = new System.Drawing.Size(290, 635);
            this.ResumeLayout(false);
        }
    }
}
