/*
 * Hosts a template-open panel inside a smart-client adapter. The constructor builds the controls
 * and loads a DocTemplateModel from the last template and tab stored in the registry. It then
 * subscribes to model events that enable the OK button and choose which button Return clicks. On
 * OK, the chosen name is resolved to a model template and then to a file location, and the action
 * is metered. The panel then either just closes or first starts Excel with that file, depending on
 * two registry flags. When the host requests deactivation, the panel saves the recent template and
 * releases its background brush.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Talrotro.OfficeTools.DocumentTemplateTool.Controller;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;
using Talrotro.Util.ServiceAdapters;

namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Template Open Tool with Excel embedded
    /// </summary>
    public class TemplateOpen : UserControl, Util.ServiceAdapters.IUserInterfaceHostEventSink
    {
        /// <summary>
        /// Holds the smart client adapter for this user control
        /// </summary>
        readonly SmartClientHostAdapter _smartClientHostAdapter;

        /// <summary>
        /// These are the buttons that ProcessCmdKey clicks for Return and Escape.
        /// InitializeComponent points them at the OK and Cancel buttons, and model events can later
        /// retarget AcceptButton to the search button.
        /// </summary>
        private Button AcceptButton;
        private Button CancelButton;
        readonly string _helpKeyword;
        /// <summary>
        /// Tiled background brush. It stays null once released, and OnPaintBackground then falls
        /// back to default painting.
        /// </summary>
        private System.Drawing.TextureBrush backBrushTop = null;

        // Holds backing data structure for the Template Control
        protected DocTemplateModel _model;

        private System.ComponentModel.IContainer components;
        private TemplateControl templateControl1;
        private SelectedTemplate selectedTemplate1;
        private Button _okButton;
        private Button _cancelButton;
        private Button _feedbackButton;
        private Button _addFavoritesButton;
        private HelpProvider _helpProvider;

        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();
        private delegate void InvokeDelagate();

        #region Constructor

        /// <summary>
        /// Creates an instance of this control
        /// </summary>
        /// <param name="smartClientCookie">A moniker type of object passed by smart client when this control is shown</param>
        public TemplateOpen(object smartClientCookie)
        {
            // The adapter is created before InitializeComponent. It is given the constructing
            // thread's SynchronizationContext and this control as its event sink, so host
            // callbacks arrive at the IUserInterfaceHostEventSink members below.
            _smartClientHostAdapter = new SmartClientHostAdapter(smartClientCookie, SynchronizationContext.Current, this);
            InitializeComponent();

            //Store the AddFavoritesButton in the Control
            templateControl1.AddFavoritesButton = this._addFavoritesButton;

            //Set the Background Color for the following wiindows forms to be transparent
            templateControl1.BackColor = System.Drawing.Color.Transparent;
            // Opening a template from inside the template control runs the same path as clicking
            // OK.
            templateControl1.OpenSelectedTemplateEvent += new TemplateControl.OpenSelectedTemplateHandler(
                templateControl1_OpenSelectedTemplateEvent);

            selectedTemplate1.BackColor = System.Drawing.Color.Transparent;
            _addFavoritesButton.BackColor = System.Drawing.Color.Transparent;

            // Store keyword only once - the keyword is destroyed by the time the app
            // closes and the close event finally gets called.
            _helpKeyword = _helpProvider.GetHelpKeyword(this);

            backBrushTop = new System.Drawing.TextureBrush(Properties.Resources.Background_Top, System.Drawing.Drawing2D.WrapMode.Tile);
            _model = new DocTemplateModel(RegistrySettings.LastDocTemplate, RegistrySettings.LastTabIndex);
            // LinkWithModel needs _model to be set, so it runs last.
            LinkWithModel();
        }

        #endregion

        #region overridden methods

        protected void LinkWithModel()
        {
            templateControl1.LinkWithModel(_model);
            selectedTemplate1.LinkWithModel(_model);

            _model.SelectedTemplateChanged += _model_SelectedTemplateChanged;

            // The OK button's enabled state is recalculated whenever the typed name or the
            // selected template changes.
            _model.UserSpecifiedNameChanged += OnEnableDisableButtons;

            _model.AcceptOKButton += _model_AcceptOKButton;
            _model.AcceptSearchButton += _model_AcceptSearchButton;

            _model.ModelInitialized += new DocTemplateModel.ModelInitializedDelegate(model_OnModelInitialized);
        }

        void _model_AcceptSearchButton()
        {
            // The model switches the Return target between the search button and the OK button, so
            // Enter runs whichever action the model currently calls for.
            AcceptButton = templateControl1.SearchButton;
        }

        void _model_AcceptOKButton()
        {
            AcceptButton = _okButton;
        }
        #endregion

        public void Close()
        {
            if (_smartClientHostAdapter != null)
            {
                _smartClientHostAdapter.Close(true);
            }
        }

        /// <summary>
        /// Overridden key handling, Performs the cancel action when the Esc key is pressed
        /// Performs Okay Button Click if the Return key is pressed
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Return and Escape are handled here before child controls see them, and returning
            // true consumes the key. keyData includes modifiers, so Shift+Return does not match
            // and goes to the base class.
            if (keyData == Keys.Return)
            {
                AcceptButton.PerformClick();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                CancelButton.PerformClick();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void model_OnModelInitialized()
        {
            templateControl1.Enabled = true;
            selectedTemplate1.Enabled = true;
        }

        /// <summary>
        /// Responsible for enabling and disabling the Ok Button
        /// </summary>
        private void OnEnableDisableButtons()
        {
            // Example: with no typed name (length 0) and no selection, OK is disabled. Typing a
            // single character or selecting any template enables it.
            bool enableOkButton = _model.UserSpecifiedNameLength > 0 || _model.SelectedTemplate != null;
            _okButton.Enabled = enableOkButton;
        }

        private void _model_SelectedTemplateChanged(DbgTemplate template)
        {
            OnEnableDisableButtons();
        }

        private void displayTemplateNotFoundError(string templateName)
        {
            MessageBox.Show(
                string.Format(Properties.Resources.FormatErrMsgTemplateNotFound, templateName),
                Properties.Resources.TemplateToolTitle);
        }

        private void _okButton_Click(object sender, System.EventArgs e)
        {
            // Both failure paths below show the same not-found message and return without closing,
            // so the user can pick again.
            var templateFileName = templateControl1.GetTemplateNameWithExtension();
            var template = _model.FindTemplateByName(templateFileName);
            if (template == null)
            {
                this.displayTemplateNotFoundError(templateFileName);
                return;
            }
            var path = Accessors.TemplateLibraryAccessorFacade.GetTemplateLocation(template);
            if (string.IsNullOrEmpty(path))
            {
                this.displayTemplateNotFoundError(templateFileName);
                return;
            }

            // Metering records only the file name of the resolved location, not the full path.
            TrackUsage(Path.GetFileName(path), "Open");

            // When the Xltp flag is on and the bundle flag is off, the panel closes without
            // starting any process. Otherwise it starts Excel on the file and then closes.
            if (ApiRegistrySettings.IsEnabledForXltpTemplateTool && !ApiRegistrySettings.IsEnabledForBundleTemplateTool)
            {
                this.Close();
            }
            else
            {
                // old excel logic
                Process.Start(
                    new ProcessStartInfo
                    {
                        FileName = "EXCEL.EXE",
                        Arguments = "\"" + path + "\"",
                    });
                this.Close();
            }
        }

        private void templateControl1_OpenSelectedTemplateEvent()
        {
            // The sender is null here because the call comes from the template control's event
            // rather than from a button.
            this._okButton_Click(null, new System.EventArgs());
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            // Cancel meters the name currently in the template control, with no lookup of a
            // location.
            TrackUsage(this.templateControl1.GetTemplateNameWithExtension(), "Cancel");
            this.Close();
        }

        private void _addFavoritesButton_Click(object sender, System.EventArgs e)
        {
            templateControl1._addFavoritesButton_Click(sender, e);
        }

        private void TemplateOpen_HelpButtonClicked()
        {
            BofaddinImports.OFCUI_ShowHelp(_helpKeyword);
        }

        /// <summary>
        /// Only the part of the dirty region that lies inside the client area is filled with the
        /// tiled brush.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (backBrushTop != null)
            {
                System.Drawing.Rectangle r = this.ClientRectangle;
                e.Graphics.FillRectangle(backBrushTop, System.Drawing.Rectangle.Intersect(e.ClipRectangle, r));
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }

        /// <summary>
        /// Saves the recent template through the model, then disposes the brush and sets it to
        /// null. Later painting then uses the default background, and Dispose does not release the
        /// brush a second time.
        /// </summary>
        private void TemplateOpen_Closed()
        {
            if (_model != null)
            {
                _model.SaveRecentDocTemplate();
            }
            if (backBrushTop != null)
            {
                backBrushTop.Dispose();
                backBrushTop = null;
            }
        }


        /// <summary>
        /// Any metering exception is logged as a warning and swallowed, so a metering failure never
        /// stops the open or cancel action.
        /// </summary>
        private static void TrackUsage(string path, string status)
        {
            try
            {
                Tool.ToolMetering.SendMeteringTail(
                    new KeyValuePair<string, string>("template_name", path),
                    new KeyValuePair<string, string>("template_result", status));
            }
            catch (System.Exception ex)
            {
                LOGGER.WarnException("Metering failed", ex);
            }
        }

        #region IUserInterfaceHostEventSink Members

        public void OnInitialize(IDictionary<string, string> args)
        { }

        public void OnActivateRequested(object requestCorrelator, IDictionary<string, string> args)
        { }

        public void OnDeactivateRequested(IDictionary<string, string> args)
        {
            // Deactivation by the host is the point at which the recent template is saved and
            // paint resources are released.
            this.TemplateOpen_Closed();
        }

        public void OnFinalize(IDictionary<string, string> args)
        { }

        public bool OnApplicationCloseRequested(object requestCorrelator, IDictionary<string, string> args)
        {
            // The panel never vetoes an application close request.
            return true;
        }

        public void OnRemoteCloseRequested(object requestCorrelator, IDictionary<string, string> args)
        { }

        public void OnDisplayHelp(IDictionary<string, string> args)
        {
            this.TemplateOpen_HelpButtonClicked();
        }

        #endregion
        /// <summary>
        /// The brush can already be null if deactivation released it, and the null check covers
        /// that case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (backBrushTop != null)
                {
                    backBrushTop.Dispose();
                    backBrushTop = null;
                }
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Method for Raw Windows Designer Driven Code
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateOpen));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._feedbackButton = new System.Windows.Forms.Button();
            this._addFavoritesButton = new System.Windows.Forms.Button();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this.selectedTemplate1 = new Talrotro.OfficeTools.DocumentTemplateTool.Controller.SelectedTemplate();
            this.templateControl1 = new Talrotro.OfficeTools.DocumentTemplateTool.Controller.TemplateControl();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            this._okButton.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._helpProvider.SetShowHelp(this._okButton, ((bool)(resources.GetObject("_okButton.ShowHelp"))));
            this._okButton.UseVisualStyleBackColor = false;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.BackColor = System.Drawing.Color.Transparent;
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._helpProvider.SetShowHelp(this._cancelButton, ((bool)(resources.GetObject("_cancelButton.ShowHelp"))));
            this._cancelButton.UseVisualStyleBackColor = false;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _feedbackButton
            // 
            resources.ApplyResources(this._feedbackButton, "_feedbackButton");
            this._feedbackButton.Name = "_feedbackButton";
            this._helpProvider.SetShowHelp(this._feedbackButton, ((bool)(resources.GetObject("_feedbackButton.ShowHelp"))));
            this._feedbackButton.UseVisualStyleBackColor = true;
            // 
            // _addFavoritesButton
            // 
            resources.ApplyResources(this._addFavoritesButton, "_addFavoritesButton");
            this._addFavoritesButton.Name = "_addFavoritesButton";
            this._helpProvider.SetShowHelp(this._addFavoritesButton, ((bool)(resources.GetObject("_addFavoritesButton.ShowHelp"))));
            this._addFavoritesButton.UseVisualStyleBackColor = true;
            this._addFavoritesButton.Click += new System.EventHandler(this._addFavoritesButton_Click);
            // 
            // selectedTemplate1
            // 
            resources.ApplyResources(this.selectedTemplate1, "selectedTemplate1");
            this.selectedTemplate1.Name = "selectedTemplate1";
            this._helpProvider.SetShowHelp(this.selectedTemplate1, ((bool)(resources.GetObject("selectedTemplate1.ShowHelp"))));
            // 
            // templateControl1
            // 
            resources.ApplyResources(this.templateControl1, "templateControl1");
            this.templateControl1.Name = "templateControl1";
            this._helpProvider.SetShowHelp(this.templateControl1, ((bool)(resources.GetObject("templateControl1.ShowHelp"))));
            // 
            // TemplateOpen
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._addFavoritesButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this.selectedTemplate1);
            this.Controls.Add(this.templateControl1);
            this.Controls.Add(this._feedbackButton);
            this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.Name = "TemplateOpen";
            this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ResumeLayout(false);

        }
        #endregion
    }
}
