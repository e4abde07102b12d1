/*
 * A Windows Forms dialog lets the user pick fields in a hosted FieldSelectionControl and choose a
 * horizontal or vertical orientation. Its Load handler fills that control with four content-filter
 * names and the standard yellow-key strings, and starts it with an empty selection. Apply sends
 * the selected mnemonics to _client.AsyncInvokeAction, with the orientation word placed in front
 * of them. Two tiled texture brushes are created in the constructor, used in OnPaintBackground and
 * disposed when the form closes. The help button opens help through a keyword that is read once at
 * construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using NLog;

using Talrotro.Api.FieldsProxy;
using Talrotro.OfficeTools.CLRHost;
using Talrotro.OfficeTools.DataModel;
using TSF = Talrotro.OfficeTools.TSFieldsSearchTool.Properties.Resources;
using Talrotro.OfficeTools.Resources;
using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;


namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
	public class FieldsSearchTool : ToolBase, IAsyncInvokeReturn
	{
		private FieldSelectionControl _fieldsSearchView;
		private System.Windows.Forms.Button _applyButton;
		private System.Windows.Forms.Button _closeButton;
		private System.Windows.Forms.Panel _bottomPanel;
		private System.Windows.Forms.Label ultraLabel1;
		private System.Windows.Forms.HelpProvider _helpProvider;
		private readonly string _helpKeyword;
		private System.Windows.Forms.RadioButton _verticalRadioButton;
		private System.Windows.Forms.RadioButton _horizontalRadioButton;

		// support for background image
		// attributes declared here to make them available to both
		// paint methods (to properly manage memory)
		private System.Drawing.TextureBrush backBrushTop = null;
		/// <summary>
		/// Both brushes are created in the constructor and disposed in FieldsSearchTool_FormClosed;
		/// OnPaintBackground checks backBrushTop for null and falls back to default painting when
		/// it is null.
		/// </summary>
		private System.Drawing.TextureBrush backBrushBottom = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FieldsSearchTool()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Horizontal is the default, so Apply sends "Horizontal" unless the user picks the
			// vertical button.
			_horizontalRadioButton.Checked = true;

			// The selection control is built here in code rather than in InitializeComponent, so
			// it is added to Controls after the bottom panel.
			_fieldsSearchView = new FieldSelectionControl(true);
			_fieldsSearchView.Name = "_fieldsSearchView";
			_fieldsSearchView.TabIndex = 0;
			_fieldsSearchView.BackColor = Color.Transparent;
			_fieldsSearchView.Visible = true;
			Controls.Add(_fieldsSearchView);

			// This must follow InitializeComponent, which sets the keyword from the form
			// resources; the stored value is passed on later by the help button handler.
			_helpKeyword = _helpProvider.GetHelpKeyword(this);

			// setup the backgrounds for the form
			backBrushTop = new TextureBrush(global::Talrotro.OfficeTools.TSFieldsSearchTool.Properties.Resources.Background_Top, WrapMode.Tile);
			backBrushBottom = new TextureBrush(global::Talrotro.OfficeTools.TSFieldsSearchTool.Properties.Resources.SelectWizard_Background_Bottom, WrapMode.Tile);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldsSearchTool));
            this._applyButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._verticalRadioButton = new System.Windows.Forms.RadioButton();
            this._horizontalRadioButton = new System.Windows.Forms.RadioButton();
            this.ultraLabel1 = new System.Windows.Forms.Label();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this._bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _applyButton
            // 
            resources.ApplyResources(this._applyButton, "_applyButton");
            this._applyButton.Name = "_applyButton";
            this._helpProvider.SetShowHelp(this._applyButton, ((bool)(resources.GetObject("_applyButton.ShowHelp"))));
            this._applyButton.Click += new System.EventHandler(this._applyButton_Click);
            // 
            // _closeButton
            // 
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.Name = "_closeButton";
            this._helpProvider.SetShowHelp(this._closeButton, ((bool)(resources.GetObject("_closeButton.ShowHelp"))));
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // _bottomPanel
            // 
            this._bottomPanel.BackColor = System.Drawing.Color.Transparent;
            this._bottomPanel.BackgroundImage = global::Talrotro.OfficeTools.TSFieldsSearchTool.Properties.Resources.SelectWizard_Background_Bottom;
            this._bottomPanel.Controls.Add(this._verticalRadioButton);
            this._bottomPanel.Controls.Add(this._horizontalRadioButton);
            this._bottomPanel.Controls.Add(this.ultraLabel1);
            this._bottomPanel.Controls.Add(this._closeButton);
            this._bottomPanel.Controls.Add(this._applyButton);
            resources.ApplyResources(this._bottomPanel, "_bottomPanel");
            this._bottomPanel.Name = "_bottomPanel";
            this._helpProvider.SetShowHelp(this._bottomPanel, ((bool)(resources.GetObject("_bottomPanel.ShowHelp"))));
            // 
            // _verticalRadioButton
            // 
            resources.ApplyResources(this._verticalRadioButton, "_verticalRadioButton");
            this._verticalRadioButton.Name = "_verticalRadioButton";
            this._helpProvider.SetShowHelp(this._verticalRadioButton, ((bool)(resources.GetObject("_verticalRadioButton.ShowHelp"))));
            this._verticalRadioButton.TabStop = true;
            this._verticalRadioButton.UseVisualStyleBackColor = true;
            // 
            // _horizontalRadioButton
            // 
            resources.ApplyResources(this._horizontalRadioButton, "_horizontalRadioButton");
            this._horizontalRadioButton.Name = "_horizontalRadioButton";
            this._helpProvider.SetShowHelp(this._horizontalRadioButton, ((bool)(resources.GetObject("_horizontalRadioButton.ShowHelp"))));
            this._horizontalRadioButton.TabStop = true;
            this._horizontalRadioButton.UseVisualStyleBackColor = true;
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            this._helpProvider.SetShowHelp(this.ultraLabel1, ((bool)(resources.GetObject("ultraLabel1.ShowHelp"))));
            // 
            // FieldsSearchTool
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._closeButton;
            this.Controls.Add(this._bottomPanel);
            this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "FieldsSearchTool";
            this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FieldsSearchTool_FormClosed);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.FieldsSearchTool_HelpButtonClicked);
            this.Load += new System.EventHandler(this.FieldsSearchTool_Load);
            this._bottomPanel.ResumeLayout(false);
            this._bottomPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// This form does nothing with the parameters passed back from the asynchronous action.
		/// </summary>
		public void AsyncInvokeActionReturned(string[] parameters)
		{
		}

		private void _applyButton_Click(object sender, System.EventArgs e)
		{
            IField[] fields = _fieldsSearchView.SelectedFields;
			// If no fields are selected, Apply does nothing and sends no call.
			if (fields.Length > 0)
			{
				List<string> mnemonics = FieldList.BuildMnemonicList(fields);
				string orient;
				if (_horizontalRadioButton.Checked)
				{
					orient = "Horizontal";
				}
				else
				{
					orient = "Vertical";
				}
				// The orientation always becomes element 0, so with vertical checked and two
				// fields whose mnemonics are A and B, the array sent is {"Vertical", "A", "B"}.
				mnemonics.Insert(0, orient);
				_client.AsyncInvokeAction(this, mnemonics.ToArray());
			}
		}

		private void _closeButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void FieldsSearchTool_Load(object sender, System.EventArgs e)
		{
            // Each content filter name serves as both key and value, and the four entries are
            // sorted by that name.
            var ftypes = new SortedList
            {
                {ContentFilter.RealTime.ToString(), ContentFilter.RealTime.ToString()},
                {ContentFilter.Quote.ToString(), ContentFilter.Quote.ToString()},
                {ContentFilter.HistoricalEOD.ToString(), ContentFilter.HistoricalEOD.ToString()},
                {ContentFilter.Intraday.ToString(), ContentFilter.Intraday.ToString()}
            };

			// SortedList.Add throws ArgumentException on a duplicate key, so a repeated yellow-key
			// string would make Load fail.
			SortedList ykeys = new SortedList();
			foreach (string s in YellowKeyListAdapter.ToStringArray(YellowKeyListAdapter.AllStandard))
			{
				ykeys.Add(s, s);
			}

		    // The control gets the same two lists it is reset with below, and an empty array as
		    // its starting field selection.
		    _fieldsSearchView.GetBusinessModel(ftypes, ykeys, new IField[] {});
			_fieldsSearchView.ResetUI(ftypes, ykeys);
			_fieldsSearchView.NumberOfFieldTypesShown = 2;
		}

		private void FieldsSearchTool_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// This uses the keyword captured in the constructor, not the value the help provider
			// holds now.
			Util.BofaddinImports.OFCUI_ShowHelp(_helpKeyword);				
			// we handled click and need to signal nobody else to handle again
			e.Cancel = true;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (backBrushTop != null)
			{
				// The top brush covers the client area minus the bottom panel's height: with a
				// 400-pixel-high client and a 60-pixel panel, that is the top 340 rows.
				Rectangle r= this.ClientRectangle;
				r.Height -=_bottomPanel.Height;
				// Each fill is intersected with the clip rectangle, so only the area being
				// repainted is drawn.
				e.Graphics.FillRectangle(backBrushTop, Rectangle.Intersect(e.ClipRectangle, r));
				e.Graphics.FillRectangle(backBrushBottom, Rectangle.Intersect(e.ClipRectangle, _bottomPanel.Bounds));
			}
			else
			{
				// Default background painting is used when no top brush exists.
				base.OnPaintBackground (e);
			}
		}

		private void FieldsSearchTool_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// The brushes are disposed here, not in Dispose.
			if (backBrushTop != null) backBrushTop.Dispose();
			if (backBrushBottom != null) backBrushBottom.Dispose();
		}
	}
}
