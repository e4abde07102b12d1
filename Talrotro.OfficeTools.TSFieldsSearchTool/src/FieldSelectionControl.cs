using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Talrotro.Util.Api.DataTypes;
using NLog;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.OfficeTools.TSFieldsSearchTool.MetaData;
using WizardControls;
using Talrotro.Util;
using Talrotro.OfficeTools.TSFieldsSearchTool.Properties;
using System.Collections.Generic;
using System.Globalization;

namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
	/// <summary>
	/// User Control which lets the user select a Field Source, Talrotro or spreadsheet.
	/// It also lets the user select the Fields and can edit the list of selected fields.
	/// </summary>
	public class FieldSelectionControl : UserControl, IRangePicker
	{
		#region DataItems for Field Selection Control.

		private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

		private const string FieldSelectionControl_LOG = "FieldSelectionControl:";

        FieldList selectedFieldList;

        #endregion  DataItems for Field Selection Control.

        /// <summary>
        /// Called after a drag-and-drop reorder so the owner can refresh its state.
        /// </summary>
        public delegate void CollapsedWindowHandler(bool collapsed);

        #region Client Data

        ISelectedFieldsController selectedFieldsController;

		private bool _fieldsSearchToolMode;

        private System.ComponentModel.IContainer components;

		/// <summary>
		/// The types of icons used when displaying lower fields for expansion in the browser tree.
		/// </summary>
		private System.Windows.Forms.ImageList _fieldsTypesImageList;

	    /// <summary>
	    /// Error provider to present errors to the user.
	    /// </summary>
	    private WizardErrorProvider _errorProvider;

	    /// <summary>
	    /// The panel in view
	    /// </summary>
	    private Panel _parentGroupBox;
	    private Panel fieldSourcePanel;
	    private Panel selectedFieldsPanel;

		private string selectedTsType;

	    private Button _removeAllButton;
		private Button _removeButton; 

    	private Panel _spreadsheetPanel;
        private Label _rangeLabel;
	    private Button _importButton;
	    private System.Windows.Forms.ImageList _fieldsSearchFieldTypesImageList;
        private WizardControls.RangePicker _rangePicker;
	    private TalrotroFieldsControl talrotroFieldsControl;
        private SelectedFieldsTreeControl selectedFieldsTreeControl1;

        private int _excelVersion;
        private int _maxFields;
        private bool _singleFieldSelectionMode;
        private ISelectedFieldsModel _chartsModel;
	    #endregion Client Data

	    #region Constructors

	    public FieldSelectionControl()
            : this(false)
        {
        }

	    /// <summary>
	    /// The mode must be set before Initialize, because it chooses the image list whose keys
	    /// AddItem uses.
	    /// </summary>
	    public FieldSelectionControl(bool fieldsSearchToolMode)
        {
            InitializeComponent();

			InitializeFieldSourceDropList();

			// The size read from resources is used only in the trace log below, next to the actual
			// size.
			Size size = ((Size)(new System.ComponentModel.ComponentResourceManager(typeof(FieldSelectionControl)).GetObject("talrotroFieldsControl.Size")));
			LOGGER.Trace("FieldSelectionControl:talrotroFieldsControl size ({0},{1})", talrotroFieldsControl.ClientSize.Width, talrotroFieldsControl.ClientSize.Height);
			LOGGER.Trace("FieldSelectionControl:talrotroFieldsControl size from resource ({0},{1})", size.Width, size.Height);
            talrotroFieldsControl.AddFields += this.AddFieldsToSelected;
            
            FieldsSearchToolMode = fieldsSearchToolMode;

            if (_fieldsSearchToolMode)
            {
                selectedFieldsTreeControl1.Initialize(_fieldsSearchFieldTypesImageList, this);
            }
	        else
            {
                selectedFieldsTreeControl1.Initialize(_fieldsTypesImageList, this);
            }
            SetSelectedFieldsController(selectedFieldsTreeControl1);

	        talrotroFieldsControl.InitializeUI(_fieldsTypesImageList);
            // The defaults are version 11, which keeps the 255-character check below active, and a
            // MaxFields of 0, which means no field cap.
            _excelVersion = 11; 
            _maxFields=0;
	        
	    }

		private void InitializeFieldSourceDropList()
	    {
			DisplayItem<string>[] fieldSourceItems = new[]
			{
				new DisplayItem<string>("TalrotroFields", Properties.Resources.FieldSourceDropDownTextTalrotroFields),
				new DisplayItem<string>("Spreadsheet", Properties.Resources.FieldSourceDropDownTextSpreadsheet)
			};
	    }

		/// <summary>
		/// Replaces the controller with a new tree control and rebinds the current field list to
		/// it, if that list exists.
		/// </summary>
		public void SetDefaultSelectedFieldsController()
	    {
            SelectedFieldsTreeControl newTreeControl= new SelectedFieldsTreeControl();
            if (_fieldsSearchToolMode)
            {
                newTreeControl.Initialize(_fieldsSearchFieldTypesImageList, this);
            }
            else
            {
                newTreeControl.Initialize(_fieldsTypesImageList, this);
            }
            SetSelectedFieldsController(newTreeControl);
	    }

        #endregion Constructors

        #region ISelectedFieldsController Members

        public ISelectedFieldsController SelectedFieldsController
	    {
	        set { SetSelectedFieldsController(value); }
	    }

	    /// <summary>
        /// Sets the <see cref="ISelectedFieldsController"/> (the Field Selection
        /// List). Updates the model of the new controller with the selected fields if the
        /// field list is already generated.
        /// </summary>
	    private void SetSelectedFieldsController(
            ISelectedFieldsController controller)
	    {
	        if (selectedFieldsController != null)
	        {
	            selectedFieldsPanel.Controls.Remove(selectedFieldsController.Control);
	        }

	        Control panel = controller.Control;
	        if (!selectedFieldsPanel.Controls.Contains(panel))
	        {
	            panel.Dock = DockStyle.Fill;
	            selectedFieldsPanel.Controls.Add(panel);
	        }

	        if (selectedFieldList != null)
	        {
				controller.Model = selectedFieldList;
			}

	        this.selectedFieldsController = controller;
	    }

	    #endregion ISelectedFieldsController Members

		#region IHistoryWriter Members

		/// <summary>
		/// The view state has been updated. This event fires a corresponding event in the control above
		/// which can then update the status indicators in the view below.
		/// </summary>
		public event EventHandler StateUpdate;

		public TalrotroFieldsControl.WIZARD_PATH WizardPath
		{
			get
			{
				return talrotroFieldsControl.GetWizardPath();
			}
			set
			{
				talrotroFieldsControl.SetWizardPath(value);
			}
		}

		public bool FieldsSearchToolMode
		{
			get { return _fieldsSearchToolMode; }
			set
			{
				talrotroFieldsControl.SetFieldsSearchToolMode(value);
				_fieldsSearchToolMode = value;
			}
		}

        public int NumberOfFieldTypesShown
        {
            get { return talrotroFieldsControl.NumberOfFieldTypesShown(); }
            set { talrotroFieldsControl.NumberOfFieldTypesShown(value); }
        }

		/// <summary>
		/// Get the selected fields used for this wizard path.
		/// </summary>
		public IField[] SelectedFields
		{
			get { return selectedFieldList.Fields; }
		}

		/// <summary>
		/// Response to the subview containing this subview being activated. Reloading FieldInfoFields
		/// in case the database has updated. Setting error provider to say its view is active.
		/// </summary>
		public void ViewActivated()
		{
			_errorProvider.ContainerControlActivated();

	        talrotroFieldsControl.ActivateUI();
	    }

        /// <summary>
        /// Loads previously selected fields (only use with history retrieval)
        /// </summary>
        /// <param name="fields">the previously selected fields</param>
        public void GetBusinessModel(SortedList contentFilter, SortedList yellowKeys, IField[] fields)
        {
            _chartsModel = null;
            talrotroFieldsControl.InitializeModel(contentFilter, yellowKeys);

            // History larger than MaxFields is cut down to its first MaxFields entries. For
            // example, with 12 saved fields and a cap of 10, fields 11 and 12 are dropped.
            if ((_maxFields>0) && (fields.Length > _maxFields))
            {
                IField[] t_fields = new IField[_maxFields];
                Array.Copy(fields, t_fields, _maxFields); // Trim off the fields beyond our maximum count

                selectedFieldList = new FieldList(t_fields);
                UpdateState();
            }
            else
            {                
                selectedFieldList = new FieldList(fields); 
            }
            // This method requires a controller to be set already, which the constructor
            // guarantees.
            selectedFieldsController.Model = selectedFieldList;
        }

        /// <summary>
        /// As above; the charts model (of a multi-security chart path) is given the selected fields
        /// on every change.
        /// </summary>
        public void GetBusinessModel(SortedList contentFilter, SortedList yellowKeys, IField[] fields, ISelectedFieldsModel chartsModel)
        {
            GetBusinessModel(contentFilter, yellowKeys, fields);
            _chartsModel = chartsModel;
        }

		public void ResetUI(SortedList contentFilter, SortedList yellowKeys)
		{
			talrotroFieldsControl.SelectedTsType = this.SelectedTsType;
            talrotroFieldsControl.ResetUI(contentFilter, yellowKeys);
		}

        public void SetNewFilters(SortedList contentFilter, SortedList yellowKeys)
        {
            talrotroFieldsControl.SetNewFilters(contentFilter, yellowKeys);
        }

	    /// <summary>
        /// Pass the rangeTextBox to its controller (the part of the range picker that
        /// gathers info to give to the data model and makes sure it's valid.)
        /// </summary>
        /// <param name="rangeController">The controller for the text box</param>
        public void InitializeController(RangeController rangeController, string viewName)
		{
            var selector = new DataWizardRangeSelector(rangeController, viewName);

            _rangePicker.Init(selector, this, this._parentGroupBox, _errorProvider);
        }
		#endregion IHistoryWriter Members

		#region IField count check
		/// <summary>
		/// Tells the container control to enable/disable the Next button.
		/// </summary>
		public void UpdateState()
		{
			if (_chartsModel != null)
			{
				_chartsModel.Remove(_chartsModel.Fields);
				foreach (IField field in selectedFieldList.Fields)
				{
					_chartsModel.Add(field);
				}
			}
			// Passes null for both sender and args, so handlers must not rely on either.
			if (StateUpdate != null)
			{
				StateUpdate(null, null);
			}
		}
		#endregion IField count check

		#region Selected Fields Methods

		#region Update selected fields list
		/// <summary>
		/// Adds the node for this field to the tree where it should be.
		/// </summary>
		private void AddSelectedFieldNode(TsapiField fld)
		{

			// Just ignore duplicate dragged fields.
			if (Array.Exists(selectedFieldList.Fields, fld.Equals))
				return;

			selectedFieldsController.Add(fld);
		}

		#endregion Update selected fields list
        /// <summary>
        /// Throws if fieldList is empty, because LastIndexOf returns -1 and Substring then fails;
        /// callers only pass non-empty arrays. For example, A and B give "A,B".
        /// </summary>
        string getCommaSeperatedFieldString(IField[] fieldList)
        {
            string fields = "";
            foreach (IField fld in fieldList)
            {
                fields = fields + fld.Mnemonic + ",";
            }
            fields = fields.Substring(0, fields.LastIndexOf(','));

            return fields;
        }
        /// <summary>
        /// Adds a Tsapi Tag as a Selected field.
        /// </summary>
        /// <param name="fieldList"></param>
        private bool AddFieldsToSelected(params TsapiField[] fieldList)
        {
            string allFields = "";
            string newFields = "";
            string creationString = "";

            // Validity Check 
            // Check that the total number of Fields to be added is not more than the the maximum permissible
            ClearError();
            // In single field mode the first new field replaces the selection.
            if (_singleFieldSelectionMode && fieldList.Length > 0)
            {
                selectedFieldsController.RemoveAll();
                fieldList = new[] { fieldList[0] };
            }
            // The count cap takes no account of duplicates, so a batch that would be partly
            // ignored can still be refused.
            if ((_maxFields > 0) && ((this.selectedFieldList.Fields.Length + fieldList.Length) > _maxFields))
            {
                MessageBox.Show(this,Properties.Resources.MaximumAllowedFieldText, Properties.Resources.MaximumAllowedFieldsTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            IField[] currrentSelectedFields = this.selectedFieldsController.Model.Fields;

            //1) If current Fields are not empty.
            if (currrentSelectedFields != null && currrentSelectedFields.Length > 0)
            {
                allFields = getCommaSeperatedFieldString(currrentSelectedFields);
            }
            if ((fieldList != null) && (fieldList.Length > 0))
            {
                newFields = getCommaSeperatedFieldString(fieldList);

            }

            // This rebuilds the text of the comma-joined field list as a spreadsheet would receive
            // it. For example, "A,B" plus "C" gives "A,B,C". When nothing is selected yet, it
            // starts with a comma, which adds one to the length.
            creationString = allFields + ",";
            creationString = creationString + newFields;
            if (_excelVersion <= 11)  // Legacy reasons don't allow >255 chars in RTD string input.
            {                
                // The check is done with >= 255, so 255 characters are refused as well, and any
                // version that will not parse also falls back to 11 and gets this check.
                if (creationString.Length >= 255)
                {
                    MessageBox.Show(this, Properties.Resources.MaximumAllowedFieldText, Properties.Resources.MaximumAllowedFieldsTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false; // Returning FALSE means fields were not successfully added.
                }
            }

	        // Fields are only added after both checks pass, so a refused batch adds nothing.
	        foreach (TsapiField newField in fieldList)
	        {
	            AddSelectedFieldNode(newField);
	        }
	        UpdateState();

	        return true; // Returning TRUE means fields WERE successfully added.
        }

        #region Remove Fields
        /// <summary>
        /// Perform the field removal from the selected field list.
        /// </summary>
        private void RemoveSelectedFields()
		{
			ClearError();
			selectedFieldsController.RemoveSelected();
			UpdateState();
		}

		private void RemoveAllFields()
		{
			ClearError();

			selectedFieldsController.RemoveAll();
			UpdateState();
		}

		/// <summary>
		/// Clears the error provider error on the Selected Fields List.
		/// </summary>
		private void ClearError()
		{
			_errorProvider.SetError(selectedFieldsController.Label, "");
		}

		private void _removeButton_Click(object sender, EventArgs e)
        {
            RemoveSelectedFields();
        }

		private void _removeAllButton_Click(object sender, EventArgs e)
		{
			RemoveAllFields();
		}

		#endregion Remove Fields		

        #endregion Selected Fields Methods

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dispose
        

        #region Window Resizing
        private void FieldSelectionControl_Load(object sender, System.EventArgs e)
		{
			LOGGER.Trace("FieldSelectionControl:FieldSelectionControl_Load: client size ({0},{1})", this.ClientSize.Width, this.ClientSize.Height);
        }
        #endregion Window Resizing


        #region Properties
        public string SelectedTsType
        {
            get { return selectedTsType; }
            set { selectedTsType = value; }
        }

        public string ExcelVersion
        {
            get { return _excelVersion.ToString(); }
            set
            {
                // A non-numeric value falls back to 11. A decimal such as "12.0" is rounded to 12
                // by Convert.ToInt32, and a decimal beyond the int range throws an
                // OverflowException.
                _excelVersion = 11;    // Setting default in case of error
                decimal t_version;
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out t_version))  // Invariant check and Number check
                {
                    _excelVersion = Convert.ToInt32(t_version);   // Setting to value if possible.
                }
            }
        }

        public bool SingleFieldSelectionMode
        {
            set { _singleFieldSelectionMode = value; }
        }

        public void DisableMarketDropDownButton()
        {
            talrotroFieldsControl.DisableMarketDropDownButton();
        }

        /// <summary>
        /// Zero or a negative value turns the count cap off.
        /// </summary>
        public int MaxFields
        {
            get { return _maxFields; }
            set { _maxFields = value; }
        }
        #endregion Properties

        #region Designer-generated

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        this.components = new System.ComponentModel.Container();
	        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldSelectionControl));
	        this._fieldsTypesImageList = new System.Windows.Forms.ImageList(this.components);
	        this._errorProvider = new WizardControls.WizardErrorProvider();
	        this._parentGroupBox = new System.Windows.Forms.Panel();
	        this._removeAllButton = new System.Windows.Forms.Button();
	        this._removeButton = new System.Windows.Forms.Button();
	        this.selectedFieldsPanel = new System.Windows.Forms.Panel();
	        this.selectedFieldsTreeControl1 = new SelectedFieldsTreeControl();
	        this.fieldSourcePanel = new System.Windows.Forms.Panel();
	        this.talrotroFieldsControl = new TalrotroFieldsControl();
	        this._spreadsheetPanel = new System.Windows.Forms.Panel();
	        this._rangeLabel = new System.Windows.Forms.Label();
	        this._importButton = new System.Windows.Forms.Button();
	        this._rangePicker = new WizardControls.RangePicker();
	        this._fieldsSearchFieldTypesImageList = new System.Windows.Forms.ImageList(this.components);
	        ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
	        this._parentGroupBox.SuspendLayout();
	        this.selectedFieldsPanel.SuspendLayout();
	        this.fieldSourcePanel.SuspendLayout();
	        this._spreadsheetPanel.SuspendLayout();
	        this.SuspendLayout();
	        // 
	        // _fieldsTypesImageList
	        // 
	        this._fieldsTypesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_fieldsTypesImageList.ImageStream")));
	        this._fieldsTypesImageList.TransparentColor = System.Drawing.Color.Transparent;
	        this._fieldsTypesImageList.Images.SetKeyName(0, "Realtime");
	        this._fieldsTypesImageList.Images.SetKeyName(1, "Historical");
	        this._fieldsTypesImageList.Images.SetKeyName(2, "Dataset");
	        this._fieldsTypesImageList.Images.SetKeyName(3, "Blank");
	        this._fieldsTypesImageList.Images.SetKeyName(4, "Override");
	        // 
	        // _errorProvider
	        // 
	        ((System.Windows.Forms.ErrorProvider)(this._errorProvider)).ContainerControl = this;
	        // 
	        // _parentGroupBox
	        // 
	        this._parentGroupBox.Controls.Add(this._removeAllButton);
	        this._parentGroupBox.Controls.Add(this._removeButton);
	        this._parentGroupBox.Controls.Add(this.selectedFieldsPanel);
	        this._parentGroupBox.Controls.Add(this.fieldSourcePanel);
	        resources.ApplyResources(this._parentGroupBox, "_parentGroupBox");
	        this._parentGroupBox.Name = "_parentGroupBox";
	        // 
	        // _removeAllButton
	        // 
	        resources.ApplyResources(this._removeAllButton, "_removeAllButton");
	        this._removeAllButton.Name = "_removeAllButton";
	        this._removeAllButton.Click += new System.EventHandler(this._removeAllButton_Click);
	        // 
	        // _removeButton
	        // 
	        resources.ApplyResources(this._removeButton, "_removeButton");
	        this._removeButton.Name = "_removeButton";
	        this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
	        // 
	        // selectedFieldsPanel
	        // 
	        this.selectedFieldsPanel.Controls.Add(this.selectedFieldsTreeControl1);
	        resources.ApplyResources(this.selectedFieldsPanel, "selectedFieldsPanel");
	        this.selectedFieldsPanel.Name = "selectedFieldsPanel";
	        // 
	        // selectedFieldsTreeControl1
	        // 
	        resources.ApplyResources(this.selectedFieldsTreeControl1, "selectedFieldsTreeControl1");
	        this.selectedFieldsTreeControl1.Name = "selectedFieldsTreeControl1";
	        // 
	        // fieldSourcePanel
	        // 
	        this.fieldSourcePanel.Controls.Add(this.talrotroFieldsControl);
	        this.fieldSourcePanel.Controls.Add(this._spreadsheetPanel);
	        resources.ApplyResources(this.fieldSourcePanel, "fieldSourcePanel");
	        this.fieldSourcePanel.Name = "fieldSourcePanel";
	        // 
	        // talrotroFieldsControl
	        // 
	        resources.ApplyResources(this.talrotroFieldsControl, "talrotroFieldsControl");
	        this.talrotroFieldsControl.Name = "talrotroFieldsControl";
	        // 
	        // _spreadsheetPanel
	        // 
	        this._spreadsheetPanel.Controls.Add(this._rangeLabel);
	        this._spreadsheetPanel.Controls.Add(this._importButton);
	        this._spreadsheetPanel.Controls.Add(this._rangePicker);
	        resources.ApplyResources(this._spreadsheetPanel, "_spreadsheetPanel");
	        this._spreadsheetPanel.Name = "_spreadsheetPanel";
	        // 
	        // _rangeLabel
	        // 
	        resources.ApplyResources(this._rangeLabel, "_rangeLabel");
	        this._rangeLabel.Name = "_rangeLabel";
	        // 
	        // _importButton
	        // 
	        resources.ApplyResources(this._importButton, "_importButton");
	        this._importButton.Name = "_importButton";
	        // 
	        // _rangePicker
	        // 
	        this._rangePicker.EditingControlDataGridView = null;
	        this._rangePicker.EditingControlFormattedValue = "";
	        this._rangePicker.EditingControlRowIndex = 0;
	        this._rangePicker.EditingControlValueChanged = false;
	        resources.ApplyResources(this._rangePicker, "_rangePicker");
	        this._rangePicker.Name = "_rangePicker";
	        this._rangePicker.Range = "";
	        // 
	        // _fieldsSearchFieldTypesImageList
	        // 
	        this._fieldsSearchFieldTypesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_fieldsSearchFieldTypesImageList.ImageStream")));
	        this._fieldsSearchFieldTypesImageList.TransparentColor = System.Drawing.Color.Transparent;
	        this._fieldsSearchFieldTypesImageList.Images.SetKeyName(0, "Realtime");
	        this._fieldsSearchFieldTypesImageList.Images.SetKeyName(1, "Historical");
	        this._fieldsSearchFieldTypesImageList.Images.SetKeyName(2, "Dataset");
	        this._fieldsSearchFieldTypesImageList.Images.SetKeyName(3, "Blank");
	        this._fieldsSearchFieldTypesImageList.Images.SetKeyName(4, "Realtime_Historical");
	        // 
	        // FieldSelectionControl
	        // 
	        resources.ApplyResources(this, "$this");
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	        this.Controls.Add(this._parentGroupBox);
	        this.Name = "FieldSelectionControl";
	        this.Load += new System.EventHandler(this.FieldSelectionControl_Load);
	        ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
	        this._parentGroupBox.ResumeLayout(false);
	        this.selectedFieldsPanel.ResumeLayout(false);
	        this.fieldSourcePanel.ResumeLayout(false);
	        this._spreadsheetPanel.ResumeLayout(false);
	        this._spreadsheetPanel.PerformLayout();
	        this.ResumeLayout(false);

        }
        #endregion Designer generated
	}
}
