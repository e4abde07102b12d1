/*
 * Shows a saved chart in an ActiveX preview and writes the page's placement, formula-link, theme,
 * security-override and footer choices to a ChartWizardController. The chart is driven in one of
 * two ways. Directly, its replies arrive through MethodInvoked and worker threads wait for them on
 * two ManualResetEvents. In hosted mode, a wrapper is created on a background thread and then read
 * synchronously. InitializeController must run before ViewActivated, which creates or refreshes
 * the chart, and the component-created handlers copy securities, period, dates and title back into
 * the controller. Theme choices come from an asynchronous list reply, and _currentThemeInfo
 * decides when a new selection needs a theme-only reload.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

using AxBlpCompXLib;

using Talrotro.OfficeTools.BChartLib;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.DataWizard;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.OfficeTools.ChartWizard.Services;

using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;

using WizardControls;

using Scripting;
using Microsoft.CSharp;
#endregion

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// Wizard page that previews a saved chart and collects placement, formula link, theme,
    /// security override and footer options. In PowerPoint and Word several Excel-only sections are
    /// hidden and the rest are moved.
    /// </summary>
    public class ChartWizardLayoutControl : UserControl
    {

        #region Class members

        /// <summary>
        /// Shared logger for the whole control. The handlers below write timeouts, caught
        /// exceptions and diagnostic property dumps here instead of rethrowing them.
        /// </summary>
        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Upper bound for the chart title reply before the heading falls back to the chart id
        /// only.
        /// </summary>
        private static readonly TimeSpan GetChartTitleMaxWait = TimeSpan.FromMilliseconds(25000.0);
        /// <summary>
        /// Upper bound for the current theme reply before the combo box is left unchanged.
        /// </summary>
        private static readonly TimeSpan GetCurrentThemeMaxWait = TimeSpan.FromMilliseconds(30000.0);

        /// <summary>
        /// Raised after either range picker changes or the formula-link checkbox toggles, with this
        /// control as sender and empty event args. Each raise first checks for subscribers, so an
        /// unwired host is harmless.
        /// </summary>
        public event EventHandler UpdateNavigation;
       

        #region chartDetails
        /// <summary>
        /// Set by InitializeModel. While it is null, GetBusinessModel and SetBusinessModel return
        /// at once, so nothing is read from or written to the controller.
        /// </summary>
        private Talrotro.OfficeTools.DataModel.Charts.IChartsModel _model;
        private object modelLock = new object();
      

        /// <summary>
        /// Themes offered in the combo box, with entries flagged IsGDefault left out. The default
        /// lookups and SetThemeSelectedToChartCurrentTheme search this list by UUID and theme id,
        /// and then use IndexOf on the combo items. That only works while the combo holds these
        /// same instances.
        /// </summary>
        private List<ThemeInfo> ThemeList = new List<ThemeInfo>();

        /// <summary>
        /// Holds the theme the chart reports. It is compared with the combo selection to decide
        /// whether a theme change needs a reload.
        /// </summary>
        ThemeInfo _currentThemeInfo = new ThemeInfo(0, 0, "", "", false);

        /// <summary>
        /// True once a chart component exists in the preview. CreateChartAndUpdateModel uses it to
        /// choose between first creation and refresh, and in hosted mode a theme-only change is
        /// dropped while it is false.
        /// </summary>
        bool _componentCreated = false;

        /// <summary>
        /// Starts unsignalled. A worker resets it, sends a title request and waits up to
        /// GetChartTitleMaxWait. The reply handler stores _chartTitle first and then sets it, so
        /// the waiter always sees the new title.
        /// </summary>
        ManualResetEvent _getChartTitleRecievedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Theme counterpart of the title event. GetCurrentChartThemeImpl resets it, sends
        /// GetCurrentTheme and waits up to GetCurrentThemeMaxWait, and the MethodInvoked handler
        /// fills _currentThemeInfo before setting it. Unlike the title event, this handle is never
        /// closed here.
        /// </summary>
        ManualResetEvent _getCurrentThemeRecievedEvent = new ManualResetEvent(false);
        /// <summary>
        /// The entry flagged IsGDefault from the last theme list reply, or null if none was
        /// flagged. GetSelectedThemeFromThemeDropDown returns it while the G-Default radio is
        /// checked.
        /// </summary>
        ThemeInfo _gDefaultTheme;
        /// <summary>
        /// The stored Office default, resolved against ThemeList. It is null when no default is
        /// stored, when the stored text does not split into two parts, or when the pair matches no
        /// list entry.
        /// </summary>
        ThemeInfo _excelDefaultTheme;

        /// <summary>
        /// Assigned only on the first InitializeController call, and later calls keep that first
        /// controller. Most methods use it without a null check, so they rely on that call having
        /// happened. Only the size text boxes guard against null.
        /// </summary>
        ChartWizardController Controller;

        /// <summary>
        /// Last title read back from the chart. updateTitle turns a non-string reply into an empty
        /// string. The preview heading is built from the saved chart's name, not from this field.
        /// </summary>
        private string _chartTitle;

       
        /// <summary>
        /// True only while ViewActivated runs its synchronous part. Chart creation that finishes
        /// later on another thread or event is not covered by it.
        /// </summary>
        private bool _activatingView;

        /// <summary>
        /// Suggestion list under the security override box, created by
        /// InitializeAutoCompleteDropDown when the override section is shown. The KeyUp handler and
        /// the selection callback both work through it.
        /// </summary>
        AutoCompleteDropDown _autoCompleteDropDown;

        /// <summary>
        /// Bookmarks returned by the controller in Word, bound as the bookmark combo's data source.
        /// When the controller returns null, the combo keeps whatever it held before.
        /// </summary>
        private List<TalrotroBookmark> _fentatraBookmarks;

        /// <summary>
        /// Lets SetError call itself again through Invoke when it is reached off the combo box's
        /// thread.
        /// </summary>
        private delegate void SetErrorCallback(string errorMessage);

        #endregion


        #endregion


        #region Class Properties

        #region Event Handlers
        /// <summary>
        /// Wrapper around axBlpCompCtrl1, created only in hosted mode. The ...TC methods read and
        /// write chart properties through it, and in the other mode it is never assigned.
        /// </summary>
        Talrotro.OfficeTools.BChartLib.BlpChartAxComponent chart;
        public ChartWizardLayoutControl()
        {
            // Must run first, because both branches below set text boxes and wrap axBlpCompCtrl1,
            // and those are created here.
            this.InitializeComponent();
            // In the hosted mode, the chart is driven through the BlpChartAxComponent wrapper and
            // the sizes come from the registry. Otherwise the raw ActiveX events are wired
            // directly.
            if (ApiRegistrySettings.IsEnabledTcHost)
            {
                // The registry sizes replace the designer values 368 and 216. If the text actually
                // changes, TextChanged fires, but those handlers return early because Controller
                // is still null at this point.
                ChartControlWidthTextbox.Text = Convert.ToString(ApiRegistrySettings.ChartWidth);
                ChartControlHeightTextbox.Text = Convert.ToString(ApiRegistrySettings.ChartHeight);
                // The wrapper is built around the designer's ActiveX control, so both modes draw
                // into the same preview area.
                chart = new BlpChartAxComponent(this.axBlpCompCtrl1);
                chart.ComponentCreated += new Talrotro.OfficeTools.BChartLib.ChartEventHandler(this.axBlpCompCtrl1_ComponentCreatedTC);
            }
            else 
            {
                // In the non-hosted mode, creation, method replies and deletion are observed
                // directly. MethodInvoked is the only way the theme and title replies reach the
                // waiting worker threads.
                this.axBlpCompCtrl1.ComponentCreated += new System.EventHandler(this.axBlpCompCtrl1_ComponentCreated);
                this.axBlpCompCtrl1.MethodInvoked += new AxBlpCompXLib._IBlpCompCtrlEvents_MethodInvokedEventHandler(this.axBlpCompCtrl1_MethodInvoked);
                this.axBlpCompCtrl1.DeleteComponent += new System.EventHandler(this.axBlpCompCtrl1_DeleteComponent);
            }
        }

        private void axBlpCompCtrl_SetStateComplete(object sender,BlpChartCallbackArgs args)
        {
            try
            {
                if (args.Value != null)
                {
                    if ((string)args.Value == "Theme")
                    {
                        chart.GetProperty("Theme");

                        object[] returnValue = (object[])args.Value;
                        if (returnValue != null && returnValue.Length > 0)
                        {

                            // The first element is read as the theme id and the second as the
                            // UUID. An array with one element throws on index 1, and the catch
                            // logs that failure.
                            _currentThemeInfo.ThemeId = Convert.ToInt32(returnValue[0].ToString());


                            _currentThemeInfo.UUID = Convert.ToInt32(returnValue[1].ToString());

                        }
                        else
                        {
                            // An empty reply resets the shared theme to 0/0. That pair matches the
                            // <Custom> entry when the list came from the asynchronous list
                            // handler.
                            _currentThemeInfo.ThemeId = 0;
                            _currentThemeInfo.UUID = 0;
                        }
                    }
                    else
                    {
                        _currentThemeInfo.ThemeId = 0;
                        _currentThemeInfo.UUID = 0;
                    }

                    // Set on every non-null callback, whichever branch ran, so a thread waiting on
                    // the theme event is released.
                    _getCurrentThemeRecievedEvent.Set();
                }
                else if ((string)args.Value == "Title")
                {
                    if (args.Value != null)
                    {

                        string returnValue = (string)chart.GetProperty("title");

                        if (returnValue != null)
                        {
                            _chartTitle = returnValue;
                        }
                        else
                        {
                            _chartTitle = "";
                        }
                    }


                    if (!_getChartTitleRecievedEvent.SafeWaitHandle.IsClosed)
                    {
                        _getChartTitleRecievedEvent.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at warning level and not rethrown. On that path the events
                // above may stay unsignalled, and their waiters then run to their timeouts.
                LOGGER.LogException(NLog.LogLevel.Warn, "Exception occurred in axBlpCompCtrl1_MethodInvoked for GetCurrentTheme()", ex);
            }


        }


        /// <summary>
        /// Tears down the preview when the hosting form closes, but only in PowerPoint and Word. In
        /// Excel nothing here runs. The title event is reset and closed before the control is
        /// disconnected and disposed, so a late title reply finds the handle already closed.
        /// </summary>
        private void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Controller.AppType == ApplicationType.PowerPoint ||Controller.AppType == ApplicationType.Word)
            {
                if ((this.axBlpCompCtrl1 != null))
                {
                    // The title event is closed on exit, and every waiter or setter checks
                    // IsClosed first, so a late reply cannot use a disposed handle.
                    if (!_getChartTitleRecievedEvent.SafeWaitHandle.IsClosed)
                    {
                        _getChartTitleRecievedEvent.Reset();
                        _getChartTitleRecievedEvent.Close();
                    }
                    this.axBlpCompCtrl1.Disconnect();
                    this.axBlpCompCtrl1.Dispose();
                }
            }
        }

        /// <summary>
        /// Hooks the parent form's closing event once the control is created, because ParentForm is
        /// still null in the constructor. A control created without a parent form never gets the
        /// teardown handler.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (this.ParentForm != null)
            {
                this.ParentForm.FormClosing += new FormClosingEventHandler(ParentForm_FormClosing);
            }
        }


        /// <summary>
        /// Read-only alias of Controller. Both names refer to the same field.
        /// </summary>
        private ChartWizardController WizardController
        {
            get
            {
                return Controller;
            }
        }


        /// <summary>
        /// Enables or disables the whole formula section. The load paths switch it off when a full
        /// load starts, and the property readers switch it back on after a successful read.
        /// </summary>
        public bool FormulaOptionsEnabled
        {
            get
            {
                return sectionPanelFormulaOption.Enabled;
            }
            set
            {
                sectionPanelFormulaOption.Enabled = value;
            }
        }

        /// <summary>
        /// Enables the security override section. The load paths switch it off, and it is switched
        /// back on only for single-security charts.
        /// </summary>
        public bool SecurityOverrideOptionEnabled
        {
            get
            {
                return sectionPanelSecurityOverride.Enabled;
            }
            set
            {
                sectionPanelSecurityOverride.Enabled = value;
            }

        }



        /// <summary>
        /// Maps to the preview section's Visible, not its Enabled. CreateChartAndUpdateModel
        /// creates or refreshes the chart only while it is true, and otherwise it only adjusts the
        /// layout.
        /// </summary>
        public bool PreviewOptionEnabled
        {
            get
            {
                return sectionPanelPreviewOption.Visible;
            }
            set
            {
                sectionPanelPreviewOption.Visible = value;
            }
        }

        /// <summary>
        /// Also maps to Visible, here of the theme section.
        /// </summary>
        public bool ThemeOptionEnabled
        {
            get
            {
                return _sectionPanelThemeOptions.Visible;
            }
            set
            {
                _sectionPanelThemeOptions.Visible = value;
            }
        }
        #endregion



        #endregion







        #region Methods

        /// <summary>
        /// Binds the page to its controller and lays it out for the host application. It must run
        /// before ViewActivated, because that path reads Controller without checks. Each further
        /// call adds another subscription to the state and picker events, so with two calls a range
        /// change runs SetBusinessModel twice.
        /// </summary>
        public void InitializeController(ChartWizardController controller, string viewName)
        {
            // Pickers and the controller are bound once, but the state and value handlers below
            // are attached on every call.
            if (Controller == null)
            {
                Controller = controller;

                // Each picker gets its own range selector built from the same controller and view
                // name. Both report errors through the shared errorProvider, each anchored to its
                // own section panel.
                this.rangePickerChartLocation.Init(new DataWizardRangeSelector(controller, viewName), this, this._originGroup, errorProvider);
                this.rangePickerFormulaRange.Init(new DataWizardRangeSelector(controller, viewName), this, this.sectionPanelFormulaOption, errorProvider);
            }

            // Runs before the handlers below are added, so on the first call the pickers'
            // ValueChanged handlers are not yet subscribed while it reads the model.
            this.WizardActivated();

            this.WizardController.State.StateChanged += new Microsoft.ApplicationBlocks.UIProcess.State.StateChangedEventHandler(this.State_StateChanged);
            this.rangePickerChartLocation.ValueChanged += new RangePicker.ValueChangedHandler(this._originPicker_ValueChanged);
            this.rangePickerFormulaRange.ValueChanged += new RangePicker.ValueChangedHandler(this.rangePickerFormulaRange_ValueChanged);

            // In PowerPoint and Word, the placement, sizing and formula sections are hidden and
            // the preview grows to 638 by 340. The saved chart's footer and auto-link flags are
            // loaded into their checkboxes.
            if (controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
            {
                this._originGroup.Hide();
                this.sectionPanel1.Hide();
                this.sectionPanelFormulaOption.Hide();
                this.SecurityOverrideOptionEnabled = false;

                this.ChartControlSizingSectionPanel.Hide();
                this.sectionPanelPreviewOption.Size = new System.Drawing.Size(638, 340);
                this.cbAutoLink.Location = new System.Drawing.Point(20, 43);
                this.axBlpCompCtrl1.Location = new System.Drawing.Point(3, 17);
                this.axBlpCompCtrl1.Size = new System.Drawing.Size(635, 321);
                this._panelLoadingChart.Location = new System.Drawing.Point(188, 106);



                // Only the exact text "True" checks these boxes, and any other value, including
                // null, leaves them unchecked. When Checked actually changes, the CheckedChanged
                // handlers write "True" or "False" straight back to the controller.
                this.cbfooterText.Checked = controller.SavedChartsModel.SelectedSavedChart.HideFooterText == "True" ? true : false;
                this.cbFooterDate.Checked = controller.SavedChartsModel.SelectedSavedChart.HideFooterDate == "True" ? true : false;

                // Only the exact text "True" or "False" changes the checkbox. Any other value
                // keeps the designer state.
                if (controller.SavedChartsModel.SelectedSavedChart.AutoLinkSecurity != null && (controller.SavedChartsModel.SelectedSavedChart.AutoLinkSecurity == "True" || controller.SavedChartsModel.SelectedSavedChart.AutoLinkSecurity == "False") )
                {
                    this.cbAutoLink.Checked = controller.SavedChartsModel.SelectedSavedChart.AutoLinkSecurity == "True" ? true : false;
                }


                // Bookmark controls appear only in Word with the registry switch on. Auto-link
                // moves right, to x 172, so the bookmark checkbox can take its old spot at x 20.
                if (ApiRegistrySettings.IsChartBookmarksInWordEnabled && Controller.AppType == ApplicationType.Word)
                {
                    this.cbAutoLink.Location = new System.Drawing.Point(172, 43);
                    this.checkBoxShowBookmarks.Visible = true;
                    // IsBookMarkCheked reads the saved override, and the checked state then
                    // decides whether the bookmark combo or the free-text override box is the
                    // visible input.
                    this.checkBoxShowBookmarks.Checked = IsBookMarkCheked();
                    this.comboBoxBookmarks.Visible = this.checkBoxShowBookmarks.Checked;
                    this.textBoxSecurityOverride.Visible = !this.checkBoxShowBookmarks.Checked;
                    if (this.Controller.AppType == ApplicationType.Word)
                    {
                        // Bookmarks bind to the combo by display member. Items are cleared before
                        // DataSource is set, because a bound combo does not allow direct edits to
                        // Items.
                        this._fentatraBookmarks = controller.GetTalrotroBookmarks();
                        if (this._fentatraBookmarks != null)
                        {
                            this.comboBoxBookmarks.Items.Clear();
                            this.comboBoxBookmarks.ValueMember = null;
                            this.comboBoxBookmarks.DisplayMember = "ContentControlValue";
                            this.comboBoxBookmarks.DataSource = this._fentatraBookmarks;
                        }
                        else
                        {
                            LOGGER.Log(NLog.LogLevel.Warn, "Talrotro bookmarks parsing generated an empty response.");
                        }
                    }
                    else
                    {
                        LOGGER.Log(NLog.LogLevel.Warn, "Empty Talrotro bookmarks were received for the document opened.");
                    }
                }
                else
                {
                    // PowerPoint, or Word without the switch, never shows bookmark controls, so
                    // the override is always typed into the text box.
                    this.checkBoxShowBookmarks.Visible = false;
                    this.comboBoxBookmarks.Visible = false;
                }
            }
            else if (controller.AppType == ApplicationType.Excel)
            {
                // Excel keeps the placement and formula sections and hides the footer export
                // section. The layout methods only reveal that section for PowerPoint and Word.
                this._spExportOption.Visible = false;

            }
        }


        private bool IsBookMarkCheked()
        {
            // The first underscore-separated part decides bookmark mode, compared without regard
            // to case. A SecurityOverride of null would throw here.
            string[] parsedSecOverride = Controller.SavedChartsModel.SelectedSavedChart.SecurityOverride.Split('_');


            // For example, "BookMark_12;T;V" splits to "BookMark", which uppercases to BOOKMARK
            // and returns true. "AB" has no underscore, stays "AB" and returns false.
            if (parsedSecOverride[0].ToUpper() == "BOOKMARK")
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Creates the suggestion list, adds it to this control and raises it above the other
        /// children, so it can be drawn over the sections next to the override box.
        /// </summary>
        private void InitializeAutoCompleteDropDown()
        {
            _autoCompleteDropDown = new AutoCompleteDropDown(340, 57);

            Controls.Add(_autoCompleteDropDown);
            _autoCompleteDropDown.BringToFront();


            _autoCompleteDropDown.SelectedSecurityHandler += new AutoCompleteDropDown.SelectedSecurityEvent(_autoCompleteDropDown_SelectedSecurityEventHandler);
            // Ties the list to textBoxSecurityOverride. That box's KeyUp handler feeds it the
            // search text.
            _autoCompleteDropDown.AddParentTextBox(this.textBoxSecurityOverride);

        }

        /// <summary>
        /// Puts the chosen key into the override box, closes the list and returns focus to the box.
        /// It does not apply the override to the preview; that still waits for the Apply button.
        /// </summary>
        private void _autoCompleteDropDown_SelectedSecurityEventHandler(string key)
        {
            this.textBoxSecurityOverride.Text = key;
            _autoCompleteDropDown.Reset();
            this.textBoxSecurityOverride.Focus();
        }

        private void textBoxSecurityOverride_KeyUp(object sender, KeyEventArgs e)
        {
            _autoCompleteDropDown.BringToFront();

            // Return and Escape close the suggestion list, Down moves into it, and function keys
            // and left/right arrows leave the search text alone.
            if (e.KeyCode == Keys.Return)
            {
                _autoCompleteDropDown.Reset();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                _autoCompleteDropDown.Reset();
            }
            else if (e.KeyCode == Keys.Down)
            {
                _autoCompleteDropDown.SelectFirstItem();
            }
            else if (e.KeyCode != Keys.F2 && e.KeyCode != Keys.F3 && e.KeyCode != Keys.F4 && e.KeyCode != Keys.F5 && e.KeyCode != Keys.F6 && e.KeyCode != Keys.F7 && e.KeyCode != Keys.F8 && e.KeyCode != Keys.F9 && e.KeyCode != Keys.F10 && e.KeyCode != Keys.F11 && e.KeyCode != Keys.F12 && e.KeyCode != Keys.Left && e.KeyCode != Keys.Right)
            {
                // Any other key, including typed characters, Backspace, Delete and Up, refreshes
                // the search with the box's full current text.
                _autoCompleteDropDown.RefreshSearchText(textBoxSecurityOverride.Text);
            }
        }

        /// <summary>
        /// A new formula range is written to the model straight away, and only then are listeners
        /// told, so they see the updated controller.
        /// </summary>
        private void rangePickerFormulaRange_ValueChanged(object sender, EventArgs e)
        {
            this.SetBusinessModel();

            if (UpdateNavigation != null)
            {
                UpdateNavigation(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same flow for the chart origin: the model is written first, then UpdateNavigation is
        /// raised.
        /// </summary>
        private void _originPicker_ValueChanged(object sender, EventArgs e)
        {
            this.SetBusinessModel();
            if (UpdateNavigation != null)
            {
                UpdateNavigation(this, new EventArgs());
            }
        }


        /// <summary>
        /// Stores the model and reads it once. SetBusinessModel does nothing until this has run.
        /// </summary>
        public void InitializeModel(IChartsModel model)
        {
            this._model = model;
            this.GetBusinessModel();
        }

        /// <summary>
        /// Reads the model into the pickers and starts the theme list request, then tells the
        /// controller this view is active, passing the control's Text as the view name.
        /// </summary>
        private void WizardActivated()
        {
            this.GetBusinessModel();
            this.WizardController.ViewIsActivated(this.Text);
        }


        /// <summary>
        /// Selects the user-default theme radio before loading, so the combo box drives the theme,
        /// and then starts a full load. Because the flag is cleared right after the call returns,
        /// creation that finishes later on a worker thread or event runs with the flag false.
        /// </summary>
        public void ViewActivated()
        {
            _activatingView = true;

            this.radiobtnUserDefaultTheme.Checked = true;
            this.CreateChartAndUpdateModel();
            
            _activatingView = false;
        }

        private void State_StateChanged(object sender, Microsoft.ApplicationBlocks.UIProcess.StateChangedEventArgs e)
        {
        }


        /// <summary>
        /// themeChangeOnly is true when only the theme changed. In that case the loading panel is
        /// not shown and the component is not disconnected.
        /// </summary>
        private void CreateChartAndUpdateModel(bool themeChangeOnly = false)
        {
            // The hosted mode has its own flow that keeps this layout but creates the chart
            // through the wrapper.
            if(ApiRegistrySettings.IsEnabledTcHost)
            {
                // Hosted mode has its own flow, and returning here keeps the two flows from both
                // creating a chart.
                CreateChartAndUpdateModelTC(themeChangeOnly);
                return;
            }

            // When theme override is enabled, only the theme combo remains, and it is widened to
            // fill the space left by the hidden default buttons.
            if (ChartWizardLauncher.IsChartThemeOverrideEnabled)
            {
                // The combo's left offset and width differ by host: 25 and 257 in Excel, 21 and
                // 261 elsewhere.
                _btnDefaultTheme.Visible = false;
                radiobtnGdefaultTheme.Visible = false;
                radiobtnDefaultTheme.Visible = false;
                radiobtnUserDefaultTheme.Visible = false;

                if (Controller.AppType == ApplicationType.Excel)
                {
                    _cbxTheme.Width = 257;
                    _cbxTheme.Left = 25;
                }
                else
                {
                    _cbxTheme.Width = 261;
                    _cbxTheme.Left = 21;
                }
            }

            // When the preview is hidden, no chart is created. Only the PowerPoint and Word layout
            // is adjusted, or in Excel the formula section is enabled.
            if (this.PreviewOptionEnabled)
            {
                // These chart types show no theme, security or export options. All other types get
                // the layout below for PowerPoint and Word.
                if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "GC" || Controller.SavedChartsModel.SelectedSavedChart.ChartType == "ECWB" || Controller.SavedChartsModel.SelectedSavedChart.ChartType == "SG")
                {
                    this._sectionPanelThemeOptions.Visible = false;
                    this.sectionPanelSecurityOverride.Visible = false;
                    this._spExportOption.Visible = false;
                    if (Controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
                    {
                        // With theme, security and export options all hidden, the preview moves up
                        // to y 40 and takes the full 638 by 340 area.
                        this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 40);
                        this.sectionPanelPreviewOption.Size = new System.Drawing.Size(638, 340);
                    }
                }
                else
                {
                    if (Controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
                    {
                        // The same sections as in InitializeController are hidden again, because
                        // this method also runs on every activation and every theme-only change.
                        this._originGroup.Hide();
                        this.sectionPanel1.Hide();
                        this.sectionPanelFormulaOption.Hide();
                        this.ChartControlSizingSectionPanel.Hide();
                        this.SecurityOverrideOptionEnabled = false;
                        if (ApiRegistrySettings.IsHideFooterTextEnabled)
                        {
                            this._spExportOption.Visible = true;
                            this._spExportOption.Location = new System.Drawing.Point(15, 50);
                            this._spExportOption.Size = new System.Drawing.Size(294, 40);
                        }

                        // Only the templates and edit paths offer the security override, together
                        // with its autocomplete list.
                        if (((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value == "ChartWizardTemplatesPath" || ((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value == "ChartWizardEditPath" )
                        {
                            // In this branch the theme section keeps its designer size, 294 by 69,
                            // and the override section sits beside it at its designer position, x
                            // 359.
                            this._sectionPanelThemeOptions.Location = new System.Drawing.Point(15, 10);
                            this.sectionPanelSecurityOverride.Visible = true;
                            InitializeAutoCompleteDropDown();
                            this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 90);
                        }
                        else
                        {
                            // Without the override section, the theme section widens to 635, and
                            // the two default radios move onto its single row at x 310 and x 430.
                            this.sectionPanelSecurityOverride.Visible = false;
                            this._sectionPanelThemeOptions.Location = new System.Drawing.Point(15, 10);
                            this._sectionPanelThemeOptions.Size = new System.Drawing.Size(635, 47);
                            this.radiobtnGdefaultTheme.Location = new System.Drawing.Point(310, 16);
                            this.radiobtnDefaultTheme.Location = new System.Drawing.Point(430, 16);
                            this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 90);
                            this._spExportOption.Size = new System.Drawing.Size(635, 40);
                        }
                    }
                }

                // A theme-only change keeps the current preview visible and leaves the formula
                // section as it is.
                if (!themeChangeOnly)
                {
                    this.FormulaOptionsEnabled = false;
                    // The loading panel is hidden again in the finally block of
                    // UpdateModelAndControllerWithGraphProps, which runs once the component
                    // reports it was created.
                    this._panelLoadingChart.Visible = true;
                }

                // A chart that already exists is refreshed in place. Unless only the theme
                // changed, it is disconnected first, so the new properties load into a clean
                // component.
                if (this._componentCreated)
                {
                    if (!themeChangeOnly)
                    {
                        this.axBlpCompCtrl1.Disconnect();
                    }
                    // The refresh path switches the component type and, unless only the theme
                    // changed, resends the chart properties on the existing control.
                    CreateBlpCompXComponent(true, themeChangeOnly);
                }
                else
                {
                    CreateBlpCompXComponent(false);
                    // The flag is set right after the create request, not when creation completes.
                    // axBlpCompCtrl1_ComponentCreated sets it again.
                    this._componentCreated = true;
                }
            }
            else
            {
                // With the preview hidden in PowerPoint or Word, the theme section takes the full
                // width and the preview slot moves to y 84. When the footer switch is on, the
                // export section is shown at y 50.
                if (Controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
                {
                    this.sectionPanelSecurityOverride.Visible = false;
                    this._sectionPanelThemeOptions.Location = new System.Drawing.Point(15, 10);
                    this._sectionPanelThemeOptions.Size = new System.Drawing.Size(635, 47);
                    this.radiobtnGdefaultTheme.Location = new System.Drawing.Point(310, 16);
                    this.radiobtnDefaultTheme.Location = new System.Drawing.Point(430, 16);
                    this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 84);

                    if (ApiRegistrySettings.IsHideFooterTextEnabled)
                    {
                        this._spExportOption.Visible = true;
                        this._spExportOption.Location = new System.Drawing.Point(15, 50);
                        this._spExportOption.Size = new System.Drawing.Size(635, 40);
                    }
                }
                else
                {
                    // In Excel without a preview, the formula section is enabled here, since no
                    // load will run to enable it later.
                    this.FormulaOptionsEnabled = true;
                }
            }
        }


        /// <summary>
        /// Hosted-mode twin of CreateChartAndUpdateModel with the same layout rules. Unlike the
        /// non-hosted flow, a full reload always disconnects and recreates the chart instead of
        /// refreshing it, and a theme-only change is dropped while no chart exists.
        /// </summary>
        private void CreateChartAndUpdateModelTC(bool themeChangeOnly)
        {
            if (ChartWizardLauncher.IsChartThemeOverrideEnabled)
            {
                _btnDefaultTheme.Visible = false;
                radiobtnGdefaultTheme.Visible = false;
                radiobtnDefaultTheme.Visible = false;
                radiobtnUserDefaultTheme.Visible = false;

                if (Controller.AppType == ApplicationType.Excel)
                {
                    _cbxTheme.Width = 257;
                    _cbxTheme.Left = 25;
                }
                else
                {
                    _cbxTheme.Width = 261;
                    _cbxTheme.Left = 21;
                }
            }

            if (this.PreviewOptionEnabled)
            {
                // GC, ECWB and SG charts show no theme, security or export options, just as in the
                // non-hosted flow.
                if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "GC" || Controller.SavedChartsModel.SelectedSavedChart.ChartType == "ECWB" || Controller.SavedChartsModel.SelectedSavedChart.ChartType == "SG")
                {
                    this._sectionPanelThemeOptions.Visible = false;
                    this.sectionPanelSecurityOverride.Visible = false;
                    this._spExportOption.Visible = false;
                    if (Controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
                    {
                        this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 40);
                        this.sectionPanelPreviewOption.Size = new System.Drawing.Size(638, 340);
                    }
                }
                else
                {
                    // In PowerPoint and Word the placement, sizing and formula sections are
                    // hidden. The override option is not switched off here, because
                    // CreateBlpCompXComponentTC does that at the start of a full load.
                    if (Controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
                    {
                        this._originGroup.Hide();
                        this.sectionPanel1.Hide();
                        this.sectionPanelFormulaOption.Hide();
                        this.ChartControlSizingSectionPanel.Hide();
                        if (ApiRegistrySettings.IsHideFooterTextEnabled)
                        {
                            this._spExportOption.Visible = true;
                            this._spExportOption.Location = new System.Drawing.Point(15, 50);
                            this._spExportOption.Size = new System.Drawing.Size(294, 40);
                        }

                        if (((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value == "ChartWizardTemplatesPath" || ((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value == "ChartWizardEditPath")
                        {
                            // On a theme-only change the autocomplete list is not created again,
                            // so repeated theme changes do not add duplicate dropdown controls.
                            if (!themeChangeOnly)
                            {
                                this._sectionPanelThemeOptions.Location = new System.Drawing.Point(15, 10);
                                this.sectionPanelSecurityOverride.Visible = true;
                                InitializeAutoCompleteDropDown();
                                this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 90);
                            }
                        }
                        else
                        {
                            // Without the override section, the theme row takes the full 635
                            // width, with the default radios at x 310 and x 430.
                            this.sectionPanelSecurityOverride.Visible = false;
                            this._sectionPanelThemeOptions.Location = new System.Drawing.Point(15, 10);
                            this._sectionPanelThemeOptions.Size = new System.Drawing.Size(635, 47);
                            this.radiobtnGdefaultTheme.Location = new System.Drawing.Point(310, 16);
                            this.radiobtnDefaultTheme.Location = new System.Drawing.Point(430, 16);
                            this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 90);
                            this._spExportOption.Size = new System.Drawing.Size(635, 40);
                        }
                    }
                }

                // A full reload in the hosted mode always creates a fresh chart, so the flag is
                // cleared until CreateSync reports success.
                if (!themeChangeOnly)
                {
                    this.FormulaOptionsEnabled = false;
                    this._panelLoadingChart.Visible = true;
                    if (this._componentCreated)
                    {
                        this.axBlpCompCtrl1.Disconnect();
                        this._componentCreated = false;
                    }
                    // false requests a full load: the override option is disabled and CreateSync
                    // starts on a new thread.
                    CreateBlpCompXComponentTC(false);
                }
                else
                {
                    // A theme-only change before the chart exists is ignored. The theme is picked
                    // up once creation finishes.
                    if (this._componentCreated)
                    {
                        // A theme-only change on an existing chart reapplies the theme on the
                        // calling thread, through ManageTheme.
                        CreateBlpCompXComponentTC(true);
                    }
                }
            }
            else
            {
                // With the preview hidden, the layout matches the non-hosted flow: full-width
                // theme section, preview slot at y 84, and the export section when the footer
                // switch is on.
                if (Controller.AppType == ApplicationType.PowerPoint || Controller.AppType == ApplicationType.Word)
                {
                    this.sectionPanelSecurityOverride.Visible = false;
                    this._sectionPanelThemeOptions.Location = new System.Drawing.Point(15, 10);
                    this._sectionPanelThemeOptions.Size = new System.Drawing.Size(635, 47);
                    this.radiobtnGdefaultTheme.Location = new System.Drawing.Point(310, 16);
                    this.radiobtnDefaultTheme.Location = new System.Drawing.Point(430, 16);
                    this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 84);
                    if (ApiRegistrySettings.IsHideFooterTextEnabled)
                    {
                        this._spExportOption.Visible = true;
                        this._spExportOption.Location = new System.Drawing.Point(15, 50);
                        this._spExportOption.Size = new System.Drawing.Size(635, 40);
                    }
                }
                else
                {
                    this.FormulaOptionsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Copies the created chart's securities, fields, periodicity, dates and title into the
        /// controller's multi-security model. For single-security charts it then restores the saved
        /// security override. It runs on the UI thread, from the CreateSync callback or from the
        /// wrapper's ComponentCreated event. Property names here are the wrapper's PascalCase
        /// names.
        /// </summary>
        private void UpdateModelAndControllerWithGraphPropsTC()
        {
            try
            {
                // GC, ECWB and SG charts skip all reading, and only the finally block runs for
                // them.
                if (Controller.SavedChartsModel.SelectedSavedChart.ChartType != "GC" && Controller.SavedChartsModel.SelectedSavedChart.ChartType != "ECWB" && Controller.SavedChartsModel.SelectedSavedChart.ChartType != "SG")
                {
                    // Both values are cast to object[] in the loop. A null or non-array result
                    // throws there after Clear has already run, so the definition list is left
                    // empty and the catch logs the error.
                    object securities = chart.GetProperty("Securities");
                    object securityFields = chart.GetProperty("Fields");

                    Controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems.Clear();
                    // securities and securityFields are read as parallel arrays, so item i of each
                    // forms one definition. Trailing NUL characters from the component strings are
                    // trimmed.
                    for (int i = 0; i < ((object[])securities).Length; i++)
                    {
                        // For example, securities {"A\0", "B"} and fields {"F1", "F2"} give two
                        // items, A with F1 and B with F2, each with SpreadRatio.Normal. If the
                        // fields array is shorter, GetValue throws into the catch.
                        Controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems.Add(new MultiSecurityDefinitionItem(new Talrotro.Util.Api.DataTypes.Security(((object[])securities).GetValue(i).ToString().TrimEnd('\0')), new FakeField(((object[])securityFields).GetValue(i).ToString().TrimEnd('\0')), SpreadRatio.Normal, null));
                    }
                    Controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod = (MultiSecurityNoSpreadRatioChartsModel.Period)chart.GetProperty("Periodicity");

                    // Periods whose enum value is above Weekly are treated as intraday, and the
                    // time part is shown for them.
                    if (((int)Controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod) > ((int)(MultiSecurityNoSpreadRatioChartsModel.Period.Weekly)))
                    {
                        Controller.ShowTime = true;
                    }
                    else
                    {
                        Controller.ShowTime = false;
                    }

                    // The casts to DateTime? accept either a boxed DateTime or null.
                    Controller.StartDateTime = (DateTime?)chart.GetProperty("StartDate");
                    Controller.EndDateTime = (DateTime?)chart.GetProperty("EndDate");
                    Controller.MultiSecurityNoSpreadRatioChartsModel.ChartName = ((string)chart.GetProperty("Title")).TrimEnd('\0');

                    // Enabled only after every read above has succeeded. After a failure, the
                    // section stays disabled from the start of the load.
                    this.FormulaOptionsEnabled = true;

                    if (Controller.IsSingleSecurityChart())
                    {
                        this.SecurityOverrideOptionEnabled = true;

                        // A saved override starting with "BOOKMARK_" in any case refers to a Word
                        // bookmark. The part after the first underscore is given to the bookmark
                        // parser, and its first result is matched by content control id.
                        string[] parsedSecOverride = Controller.SavedChartsModel.SelectedSavedChart.SecurityOverride.Split('_');

                        if (parsedSecOverride[0].ToUpper() == "BOOKMARK")
                        {
                            // Only the text between the first and second underscore reaches the
                            // parser; for example, "BookMark_12;T;V" passes "12;T;V". An override
                            // of just "BOOKMARK" has no second part, so index 1 throws into the
                            // catch. An empty parser result throws the same way.
                            TalrotroBookmark bookmark = TalrotroBookmarksParser.ParseTalrotroBookmarks(parsedSecOverride[1])[0];

                            if (bookmark != null)
                            {
                                // The bookmark is selected only if it is still in the document's
                                // list. Otherwise the combo keeps its current selection.
                                foreach (TalrotroBookmark fentatraBookmark in this.comboBoxBookmarks.Items)
                                {
                                    if (fentatraBookmark.ContentControlID == bookmark.ContentControlID)
                                    {
                                        comboBoxBookmarks.SelectedItem = fentatraBookmark;
                                        checkBoxShowBookmarks.Checked = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other saved override is shown as plain text. A null override
                            // never gets here, because the Split above would already have thrown.
                            this.textBoxSecurityOverride.Text = Controller.SavedChartsModel.SelectedSavedChart.SecurityOverride;
                        }

                        // Pushes the restored override to the preview. Empty text or the
                        // placeholder makes that call return without changing the chart.
                        this.ApplyOverridingSecurityToChartPreview();
                    }

                }
            }
            catch (Exception ex)
            {
                LOGGER.Error("Received Exception:ChartWizardLayoutControl:UpdateModelAndControllerWithGraphPropsTC() " + ex.ToString());

            }

            finally
            {
                // Runs even after a failed read, so the preview ends up frozen outside editing and
                // the loading panel is hidden whatever happened above.
                if (Controller.ChartWizardPath != ChartWizardPath.EditChartPath)
                {
                    chart.Freeze = 1;
                }

                this._panelLoadingChart.Visible = false;
            }
        }

        /// <summary>
        /// Non-hosted twin of the hosted property reader, called from the ActiveX ComponentCreated
        /// event. The flow is the same, but the properties use the control's lowercase names, and a
        /// failure dumps every property to the log.
        /// </summary>
        private void UpdateModelAndControllerWithGraphProps()
        {
            try
            {
                if (Controller.SavedChartsModel.SelectedSavedChart.ChartType != "GC" && Controller.SavedChartsModel.SelectedSavedChart.ChartType != "ECWB" && Controller.SavedChartsModel.SelectedSavedChart.ChartType != "SG")
                {
                    object securities = this.axBlpCompCtrl1.GetProperty("securities");
                    object securityFields = this.axBlpCompCtrl1.GetProperty("security_fields");

                    Controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems.Clear();
                    for (int i = 0; i < ((object[])securities).Length; i++)
                    {
                        Controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems.Add(new MultiSecurityDefinitionItem(new Talrotro.Util.Api.DataTypes.Security(((object[])securities).GetValue(i).ToString().TrimEnd('\0')), new FakeField(((object[])securityFields).GetValue(i).ToString().TrimEnd('\0')), SpreadRatio.Normal, null));
                    }
                    Controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod = (MultiSecurityNoSpreadRatioChartsModel.Period)this.axBlpCompCtrl1.GetProperty("periodicity");

                    // A period whose numeric value is above Weekly's turns ShowTime on, and Weekly
                    // itself or anything below turns it off.
                    if (((int)Controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod) > ((int)(MultiSecurityNoSpreadRatioChartsModel.Period.Weekly)))
                    {
                        Controller.ShowTime = true;
                    }
                    else
                    {
                        Controller.ShowTime = false;
                    }

                    Controller.StartDateTime = (DateTime?)this.axBlpCompCtrl1.GetProperty("start_date");
                    Controller.EndDateTime = (DateTime?)this.axBlpCompCtrl1.GetProperty("end_date");
                    // A non-string title throws on this cast. That lands in the catch after
                    // StartDateTime and EndDateTime have already been written.
                    Controller.MultiSecurityNoSpreadRatioChartsModel.ChartName = ((string)this.axBlpCompCtrl1.GetProperty("chart_title")).TrimEnd('\0');

                    this.FormulaOptionsEnabled = true;

                    if (Controller.IsSingleSecurityChart())
                    {
                        this.SecurityOverrideOptionEnabled = true;

                        // A null saved override throws on Split, and the read then ends in the
                        // catch.
                        string[] parsedSecOverride = Controller.SavedChartsModel.SelectedSavedChart.SecurityOverride.Split('_');

                        if (parsedSecOverride[0].ToUpper() == "BOOKMARK")
                        {
                            TalrotroBookmark bookmark = TalrotroBookmarksParser.ParseTalrotroBookmarks(parsedSecOverride[1])[0];

                            if (bookmark != null)
                            {
                                // Matching is by ContentControlID only, so a bookmark whose title
                                // or value changed since saving is still found.
                                foreach (TalrotroBookmark fentatra in this.comboBoxBookmarks.Items)
                                {
                                    if (fentatra.ContentControlID == bookmark.ContentControlID)
                                    {
                                        comboBoxBookmarks.SelectedItem = fentatra;
                                        checkBoxShowBookmarks.Checked = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.textBoxSecurityOverride.Text = Controller.SavedChartsModel.SelectedSavedChart.SecurityOverride;
                        }

                        this.ApplyOverridingSecurityToChartPreview();
                    }

                }
            }
            catch (Exception ex)
            {
                // The diagnostic block reads every property again so the values that caused the
                // failure appear in the log.
                LOGGER.Error("Received Exception: " + ex.ToString());
                // Each property is read again for every element it logs, and the inner catch stops
                // a second failure from escaping the handler.
                try
                {
                    LOGGER.Error("Error Retrieving Graph Properties:");
                    LOGGER.Error("Securities:");
                    for (int i = 0; i < ((object[])this.axBlpCompCtrl1.GetProperty("securities")).Length; i++)
                    {
                        LOGGER.Error(((object[])this.axBlpCompCtrl1.GetProperty("securities")).GetValue(i).ToString().TrimEnd('\0'));
                    }
                    LOGGER.Error("Fields:");
                    for (int i = 0; i < ((object[])this.axBlpCompCtrl1.GetProperty("security_fields")).Length; i++)
                    {
                        LOGGER.Error(((object[])this.axBlpCompCtrl1.GetProperty("security_fields")).GetValue(i).ToString().TrimEnd('\0'));
                    }
                    LOGGER.Error("periodicity: " + ((MultiSecurityNoSpreadRatioChartsModel.Period)this.axBlpCompCtrl1.GetProperty("periodicity")).ToString());
                    LOGGER.Error("start_date: " + ((DateTime?)this.axBlpCompCtrl1.GetProperty("start_date")).ToString());
                    LOGGER.Error("end_date: " + ((DateTime?)this.axBlpCompCtrl1.GetProperty("end_date")).ToString());
                    LOGGER.Error("chart_title: " + ((string)this.axBlpCompCtrl1.GetProperty("chart_title")).TrimEnd('\0'));
                }
                catch (Exception logEx)
                {
                    LOGGER.Error("Could not read graph properties for logging: " + logEx.ToString());
                }

            }

            finally
            {
                // Same ending as the hosted reader, but through the control's FreezeComponent
                // property.
                if (Controller.ChartWizardPath != ChartWizardPath.EditChartPath)
                {
                    this.axBlpCompCtrl1.FreezeComponent = 1;
                }

                this._panelLoadingChart.Visible = false;
            }
        }

        /// <summary>
        /// Builds the hosted creation request from the saved chart: its component type, its chart
        /// id and, when present, its owner. It then either starts a background create or only
        /// reapplies the theme.
        /// </summary>
        private void CreateBlpCompXComponentTC(bool themeChangeOnly)
        {

            // GC, ECWB and SG map to their own component names. Every other chart type, including
            // a null one, falls to the default case.
            string chartType = string.Empty;
            switch (Controller.SavedChartsModel.SelectedSavedChart.ChartType)
            {
                case "GC":
                    chartType = "TalrotroGCChart";
                    break;
                case "ECWB":
                    chartType = "TalrotroECWBChart";
                    break;
                case "SG":
                    chartType = "TalrotroSEAGChart";
                    break;
                default:
                    chartType = "TalrotroGChart";
                    break;
            }

            // An OwnersUuid of 0 means no owner, so the owner_uuid pair is left out of the
            // property list entirely rather than sent as zero.
            object[] chartProperties = Controller.SavedChartsModel.SelectedSavedChart.OwnersUuid == 0 ? new object[] { "ChartType", chartType, "ChartId", Controller.SavedChartsModel.SelectedSavedChart.ChartId } : new object[] { "ChartType", chartType, "ChartId", Controller.SavedChartsModel.SelectedSavedChart.ChartId, "owner_uuid", Controller.SavedChartsModel.SelectedSavedChart.OwnersUuid };

            // The preview is frozen on every path except editing, where the chart stays
            // interactive.
            if (Controller.ChartWizardPath != ChartWizardPath.EditChartPath)
            {
                chart.Freeze = 1;
            }

     

            // A full load disables the override option and creates the chart on a background
            // thread. A theme-only change reuses the existing chart and only reapplies the theme.
            if (!themeChangeOnly)
            {
                // The option stays disabled until the property reader enables it again for a
                // single-security chart.
                this.SecurityOverrideOptionEnabled = false;
                // The thread is neither stored nor joined. Its outcome is seen only through the
                // BeginInvoke inside CreateSync, and nothing is marshalled back when creation
                // fails.
                Thread newThread = new Thread(new ParameterizedThreadStart(CreateSync));
                newThread.Start(chartProperties);
            }
            else
            {
                // ManageTheme runs on the caller's thread. Here that is the UI thread, reached
                // from the theme combo and radio handlers.
                ManageTheme();
            }
        }

        /// <summary>
        /// Forwards the object to the wrapper's LoadGChart with a limit of 3500.
        /// </summary>
        private void LoadGChart(object obj)
        {
            chart.LoadGChart(obj, 3500);
        }

        /// <summary>
        /// Runs on its own thread so the blocking create call, with a 35-second limit, does not
        /// freeze the wizard.
        /// </summary>
        private void CreateSync(object obj)
        {
            // When creation fails or times out, nothing is marshalled back, so the loading panel
            // stays visible and _componentCreated stays false.
            if (chart.CreateSync(obj, 35000))
            {
                // BeginInvoke is used because the chart properties and controls must be touched on
                // the UI thread. _componentCreated is set before the reads, so a theme change
                // arriving during them takes the refresh path.
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    this._componentCreated = true;
                    UpdateModelAndControllerWithGraphPropsTC();
                    // Runs in the same UI callback, so the theme and title are read only after the
                    // property copy has finished or been logged as failed.
                    GetCurrentChartThemeImplTC(this);

                }));
            }
        }


        /// <summary>
        /// Applies the theme chosen in the UI to an existing hosted chart, or reads the chart's own
        /// theme back when the controller has none. Controller.ChartTheme is written by
        /// SetBusinessModel. The combo handler runs that before the theme-only rebuild, so the
        /// value applied here is the new selection.
        /// </summary>
        private void ManageTheme()
        {
            // With no theme chosen on the controller, the chart's current theme is read back
            // instead, and the combo box follows it.
            if (Controller.ChartTheme != null)
            {
                // The radios take precedence over the combo. With G-Default checked, the G default
                // is applied even if the combo shows another theme.
                ThemeInfo theme = GetSelectedThemeFromThemeDropDown();

                if (theme != null)
                {
                    if (ChartWizardLauncher.IsChartThemeOverrideEnabled)
                    {
                        // Stored as strings, so GetCurrentChartThemeImplTC can parse them back
                        // later and keep the combo on this choice rather than on the chart's
                        // reply.
                        this.Controller.ThemeOverrideOwnersUUID = theme.UUID.ToString();
                        this.Controller.ThemeOverrideThemeID = theme.ThemeId.ToString();
                    }
                    try
                    {
                        // The array is sent as a set-property call with alternating names and
                        // values. do_not_save is 1 when theme override is enabled, so the chart's
                        // own saved theme is not changed.
                        var args = new object[] { "__property_set__", "theme_id", theme.ThemeId, "owner_id", theme.UUID, "do_not_save", ChartWizardLauncher.IsChartThemeOverrideEnabled ? 1 : 0 };
                        
                        chart.SetProperty("Theme", args);
                    }
                    catch
                    {
                        // A failure is only logged. _currentThemeInfo is still updated below, so
                        // selecting the same theme id again does not start another reload.
                        LOGGER.Log(NLog.LogLevel.Warn, "CreateBlpCompXComponent() failed while attempting the set a theme_ovverride property.");
                    }


                    // Only the theme id is recorded here, not the UUID.
                    this._currentThemeInfo.ThemeId = theme.ThemeId;
                }
            }

            else
            {
                // Reads the theme and title synchronously. This may move the combo selection,
                // which re-enters _cbxTheme_SelectedIndexChanged.
                GetCurrentChartThemeImplTC(this);
            }

        }


        /// <summary>
        /// Creates or refreshes the non-hosted ActiveX chart. refresh is false on the first load
        /// and true afterwards. themeChangeOnly matters only on refresh, where it skips resending
        /// the chart properties.
        /// </summary>
        private void CreateBlpCompXComponent(bool refresh, bool themeChangeOnly = false)
        {

            // Hosted mode delegates to CreateBlpCompXComponentTC, and refresh is not used on that
            // path.
            if (ApiRegistrySettings.IsEnabledTcHost)
            {
                CreateBlpCompXComponentTC(themeChangeOnly);
                return;
            }

            // An OwnersUuid of 0 leaves the owners_uuid pair out of the creation properties. For
            // example, chart 42 with owner 0 sends only chart_number 42.
            object[] chartProperties = Controller.SavedChartsModel.SelectedSavedChart.OwnersUuid == 0 ? new object[] { "chart_number", Controller.SavedChartsModel.SelectedSavedChart.ChartId } : new object[] { "chart_number", Controller.SavedChartsModel.SelectedSavedChart.ChartId, "owners_uuid", Controller.SavedChartsModel.SelectedSavedChart.OwnersUuid };


            if (Controller.ChartWizardPath != ChartWizardPath.EditChartPath)
            {
                this.axBlpCompCtrl1.FreezeComponent = 1;
            }

            // The first load creates the ActiveX component and starts the theme and title query on
            // a worker thread. Later loads switch the component type on the existing control.
            if (!refresh)
            {
                // Same component names as the hosted switch, passed here to
                // CreateComponentWithProperties together with the chart_number properties.
                if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "GC")
                {
                    this.axBlpCompCtrl1.CreateComponentWithProperties("TalrotroGCChart", chartProperties);
                }
                else if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "ECWB")
                {
                    this.axBlpCompCtrl1.CreateComponentWithProperties("TalrotroECWBChart", chartProperties);
                }
                else if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "SG")
                {
                    this.axBlpCompCtrl1.CreateComponentWithProperties("TalrotroSEAGChart", chartProperties);
                }
                else
                {
                    this.axBlpCompCtrl1.CreateComponentWithProperties("TalrotroGChart", chartProperties);
                }

                // The theme query waits on a ManualResetEvent, so it must not run on the UI thread
                // that receives the MethodInvoked reply.
                Thread newThread = new Thread(new ParameterizedThreadStart(GetCurrentChartThemeImpl));
                newThread.Start(this);
            }

            else
            {
                if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "GC")
                {
                    this.axBlpCompCtrl1.ComponentType = "TalrotroGCChart";
                }
                else if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "ECWB")
                {
                    this.axBlpCompCtrl1.ComponentType = "TalrotroECWBChart";
                }
                else if (Controller.SavedChartsModel.SelectedSavedChart.ChartType == "SG")
                {
                    this.axBlpCompCtrl1.ComponentType = "TalrotroSEAGChart";
                }
                else
                {
                    this.axBlpCompCtrl1.ComponentType = "TalrotroGChart";
                }

                // A theme-only change keeps the chart's properties and only reapplies the theme.
                if (!themeChangeOnly)
                {
                    this.axBlpCompCtrl1.SetProperties(chartProperties);
                }



                // Same precedence as ManageTheme. A chosen theme is pushed to the chart, and
                // otherwise the chart's own theme is read back on a worker thread.
                if (Controller.ChartTheme != null)
                {
                    ThemeInfo theme = GetSelectedThemeFromThemeDropDown();

                    if (theme != null)
                    {
                        if (ChartWizardLauncher.IsChartThemeOverrideEnabled)
                        {
                            // With override enabled, the theme is passed as a JSON object holding
                            // themeUuid and themeId, and is also stored on the controller so it
                            // can be saved with the wizard result.
                            Hashtable t = new Hashtable();
                            // For example, UUID 7 and theme id 3 serialise to a JSON object
                            // holding themeUuid 7 and themeId 3. Hashtable order is not defined,
                            // so the two keys may appear in either order.
                            t.Add("themeUuid", theme.UUID);
                            t.Add("themeId", theme.ThemeId);
                            JavaScriptSerializer jsonConvert = new JavaScriptSerializer();
                            var themeOverride = jsonConvert.Serialize(t);

                            this.Controller.ThemeOverrideOwnersUUID = theme.UUID.ToString();
                            this.Controller.ThemeOverrideThemeID = theme.ThemeId.ToString();
                            try
                            {
                                // SetProperty on the ActiveX control must run on its owning
                                // thread. Off that thread the call is marshalled. On it, a
                                // disposed control or one without a handle is skipped.
                                if (this.axBlpCompCtrl1.InvokeRequired)
                                {
                                    this.axBlpCompCtrl1.Invoke(new Action<AxBlpCompXLib.AxBlpCompCtrl, string>((controlParam, themeOverrideLocal) => controlParam.SetProperty("theme_override", themeOverrideLocal)), this.axBlpCompCtrl1, themeOverride);
                                }
                                else
                                {
                                    if (this.axBlpCompCtrl1.IsDisposed)
                                    {
                                        // Returning here also skips the _currentThemeInfo update
                                        // and the security override step below.
                                        return;
                                    }

                                    if (this.axBlpCompCtrl1.IsHandleCreated)
                                    {
                                        this.axBlpCompCtrl1.SetProperty("theme_override", themeOverride);
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                            catch
                            {
                                LOGGER.Log(NLog.LogLevel.Warn, "CreateBlpCompXComponent() failed while attempting the set a theme_ovverride property.");
                            }
                        }
                        else
                        {

                            // Without override, the theme is applied by method call with UUID
                            // first and theme id second.
                            int[] themeProperties = { theme.UUID, theme.ThemeId };
                            // For example, UUID 7 and theme id 3 are sent as {7, 3}.
                            this.axBlpCompCtrl1.InvokeMethod("applyGTheme", themeProperties);
                        }

                        // Only the theme id is recorded. The UUID in _currentThemeInfo keeps its
                        // earlier value, so a later selection that differs only in UUID still
                        // triggers a reload.
                        this._currentThemeInfo.ThemeId = theme.ThemeId;
                    }
                }
                else
                {
                    // With no chosen theme, the chart's own theme is queried and reflected in the
                    // combo box.
                    Thread newThread = new Thread(new ParameterizedThreadStart(GetCurrentChartThemeImpl));
                    newThread.Start(this);
                }

                // The security override option is offered only for single-security charts.
                if (Controller.IsSingleSecurityChart())
                {
                    // Enabled here only on refresh. On the first load, the component-created
                    // reader enables it instead.
                    this.SecurityOverrideOptionEnabled = true;
                }
            }
        }


        /// <summary>
        /// Worker-thread routine that asks the control for its title and waits for the reply. It
        /// then writes a heading such as "Chart #42 (Sales) preview:", or "Chart #42 preview:" when
        /// the wait times out. The name in brackets is the saved chart's name.
        /// </summary>
        private void GetChartTitleImpl(object controller)
        {
            try
            {
                // If the form has already closed the event, the method returns without sending the
                // request, because there would be no handle to wait on.
                if (!_getChartTitleRecievedEvent.SafeWaitHandle.IsClosed)
                {
                    _getChartTitleRecievedEvent.Reset();
                }
                else
                {
                    return;
                }

                string[] noArgs = new string[0];
                this.axBlpCompCtrl1.InvokeMethod("GetChartTitle", noArgs);

                // Waits at most GetChartTitleMaxWait (25 s) for the title reply before falling
                // back to a heading without the chart name.
                if (_getChartTitleRecievedEvent.WaitOne(GetChartTitleMaxWait))
                {
                    // _chartTitle is written by the event handler. The Invoke routes the
                    // assignment through the UI thread.
                    this.Invoke((MethodInvoker)(() => SetChartName(_chartTitle)));
                    // For example, chart 42 saved as Sales gives "Chart #42 (Sales) preview:". An
                    // empty saved name gives "Chart #42 () preview:".
                    this.sectionPanelPreviewOption.Section = "Chart #" + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString() + " (" + Controller.SavedChartsModel.SelectedSavedChart.ChartName + ") preview:";
                }

                else
                {
                    LOGGER.Log(NLog.LogLevel.Warn, "GetChartTitle() timed out in GetChartTitleImpl.");
                    
                    this.sectionPanelPreviewOption.Section = "Chart #" + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString() + " preview:";
                }
            }
            catch (Exception ex)
            {
               LOGGER.LogException(NLog.LogLevel.Error, "Unknown exception in GetChartTitleImpl", ex);
            }
        }

        /// <summary>
        /// Runs on a worker thread started by CreateBlpCompXComponent. It sends GetCurrentTheme,
        /// waits for the MethodInvoked reply and moves the combo to the stored override or to the
        /// reported theme through Invoke. It then sends getChartTitle, waits again and sets the
        /// preview heading. Both waits are bounded, so the thread ends within about 55 seconds (30
        /// plus 25).
        /// </summary>
        private void GetCurrentChartThemeImpl(object controller)
        {
            try
            {


                // The event is reset before the request is sent, so a Set left over from an
                // earlier reply cannot satisfy this wait.
                this._getCurrentThemeRecievedEvent.Reset();
                int[] noArgs = new int[0];

                // The reply arrives through axBlpCompCtrl1_MethodInvoked, which fills
                // _currentThemeInfo and sets the event. This method runs on a worker thread so the
                // wait below does not block the UI thread.
                this.axBlpCompCtrl1.InvokeMethod("GetCurrentTheme", noArgs);

                // The wait lasts at most GetCurrentThemeMaxWait (30 s). On timeout the combo
                // selection is left unchanged and only a warning is logged.
                if (_getCurrentThemeRecievedEvent.WaitOne(GetCurrentThemeMaxWait))
                {

                    if (ChartWizardLauncher.IsChartThemeOverrideEnabled)
                    {
                        // A theme override stored on the controller, with both parts non-empty,
                        // wins over the theme the chart reports.
                        if (WizardController.ThemeOverrideOwnersUUID != null && WizardController.ThemeOverrideThemeID != null && WizardController.ThemeOverrideOwnersUUID != "" && WizardController.ThemeOverrideThemeID != "")
                        {
                            try
                            {
                                // int.Parse throws on text that is not a number. The catch below
                                // logs the failure, and in that case no selection is made.
                                int ownersUuid = int.Parse(this.Controller.ThemeOverrideOwnersUUID);
                                // For example, stored "7" and "3" become a ThemeInfo with UUID 7
                                // and theme id 3, and the combo then selects the list entry with
                                // that pair.
                                int themeID = int.Parse(this.Controller.ThemeOverrideThemeID);
                                ThemeInfo ti = new ThemeInfo(ownersUuid, themeID, "", "", false);

                                // Invoke marshals the combo box change to the UI thread, because
                                // this method runs on a worker thread.
                                this.Invoke((MethodInvoker)(() => SetThemeSelectedToChartCurrentTheme(ti)));
                            }
                            catch
                            {
                                LOGGER.Log(NLog.LogLevel.Error, "Unknown exception in GetCurrentChartThemeImpl while processing theme override data.");
                            }
                        }
                        else
                        {
                            // Override is enabled but nothing is stored yet, so the reported theme
                            // is used.
                            this.Invoke((MethodInvoker)(() => SetThemeSelectedToChartCurrentTheme(_currentThemeInfo)));
                        }
                    }
                    else
                    {
                        this.Invoke((MethodInvoker)(() => SetThemeSelectedToChartCurrentTheme(_currentThemeInfo)));
                    }
                }

                else
                {
                    LOGGER.Log(NLog.LogLevel.Warn, "GetCurrentTheme() timed out in GetCurrentChartThemeImpl.");
                }

                // The title step stops here if the form is closing and the event has been closed,
                // so it never waits on a disposed handle.
                if (!_getChartTitleRecievedEvent.SafeWaitHandle.IsClosed)
                {
                    _getChartTitleRecievedEvent.Reset();
                }
                else
                {
                    return;
                }
                string chartLinkPrefix = "";

                string[] noTitleArgs = new string[0];
                // The method name here is in lower camel case, and axBlpCompCtrl1_MethodInvoked
                // matches the reply on exactly "getChartTitle". GetChartTitleImpl sends
                // "GetChartTitle", which that handler does not match.
                this.axBlpCompCtrl1.InvokeMethod("getChartTitle", noTitleArgs);

                // The section heading starts with "Edit: " only on the edit path and "Preview: "
                // otherwise. The same rule is used in GetCurrentChartThemeImplTC.
                if (Controller.ChartWizardPath != ChartWizardPath.EditChartPath)
                {
                    chartLinkPrefix = "Preview: ";
                }
                else 
                {
                    chartLinkPrefix = "Edit: ";
                }

                // On timeout the heading falls back to showing only the chart id, as it does for a
                // chart with an empty name.
                if (_getChartTitleRecievedEvent.WaitOne(GetChartTitleMaxWait))
                {
                    
                    // Invoke blocks this worker until the UI thread has run the assignment.
                    this.Invoke((MethodInvoker)(() => SetChartName(_chartTitle)));

                    //if DataModel.ChartName is null or empty, show only the chart id
                    if (Controller.SavedChartsModel.SelectedSavedChart.ChartName == null || Controller.SavedChartsModel.SelectedSavedChart.ChartName.Length == 0)
                    {
                        // For example, chart 42 with no saved name gives "Preview: G 42" outside
                        // editing, or "Edit: G 42" on the edit path.
                        this.sectionPanelPreviewOption.Section = chartLinkPrefix + "G " + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString();
                    }
                    else
                    {
                        // With the saved name Sales, the heading becomes "Preview: G 42 - Sales".
                        this.sectionPanelPreviewOption.Section = chartLinkPrefix + "G " + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString() + " - " + Controller.SavedChartsModel.SelectedSavedChart.ChartName;
                    }
                }

                else
                {
                    LOGGER.Log(NLog.LogLevel.Warn, "GetChartTitle() timed out in GetChartTitleImpl.");

                    this.sectionPanelPreviewOption.Section = chartLinkPrefix + "G " + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure here, including Invoke on a disposed control, is logged and ends the
                // thread. Nothing retries the request.
                LOGGER.LogException(NLog.LogLevel.Error, "Unknown exception in GetCurrentChartThemeImpl", ex);
            }
         
        }


        private void GetCurrentChartThemeImplTC(object controller)
        {
            // In the hosted mode, GetProperty returns the theme directly, so no event wait is
            // needed. This path runs on the UI thread through BeginInvoke or the ComponentCreated
            // event.
            Dictionary<string, object> returnValue = getTheme();
            UpdateTheme(returnValue);

            // defaultTheme starts as the shared instance, not a copy, so the lookup below uses the
            // values UpdateTheme has just written.
            ThemeInfo defaultTheme = _currentThemeInfo;
            // The same precedence applies as in the ActiveX path: a complete stored override
            // replaces the theme the chart reports. Here int.Parse has no catch, so text that is
            // not a number throws to the caller.
            if(ChartWizardLauncher.IsChartThemeOverrideEnabled
                && !string.IsNullOrWhiteSpace(WizardController.ThemeOverrideOwnersUUID) && !string.IsNullOrWhiteSpace(WizardController.ThemeOverrideThemeID))
            {
                int ownersUuid = int.Parse(this.Controller.ThemeOverrideOwnersUUID);
                int themeID = int.Parse(this.Controller.ThemeOverrideThemeID);
                defaultTheme = new ThemeInfo(ownersUuid, themeID, "", "", false);
            }
            // Selecting the matching combo item can raise _cbxTheme_SelectedIndexChanged. That
            // handler rebuilds the chart only when the UUID or theme id differs from
            // _currentThemeInfo, which was just set from the same reply.
            SetThemeSelectedToChartCurrentTheme(defaultTheme);

            string chartLinkPrefix = "";

            // The title is read synchronously. A result that is not a string leaves _chartTitle
            // empty.
            updateTitle(chart.GetProperty("Title"));
            if(Controller.ChartWizardPath != ChartWizardPath.EditChartPath)
            {
                chartLinkPrefix = "Preview: ";
            }
            else
            {
                chartLinkPrefix = "Edit: ";
            }

            // Same heading rule as GetCurrentChartThemeImpl: chart 42 named Sales gives "Preview:
            // G 42 - Sales". _chartTitle is not part of the heading.
            if (Controller.SavedChartsModel.SelectedSavedChart.ChartName == null || Controller.SavedChartsModel.SelectedSavedChart.ChartName.Length == 0)
            {
                this.sectionPanelPreviewOption.Section = chartLinkPrefix + "G " + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString();
            }
            else
            {
                this.sectionPanelPreviewOption.Section = chartLinkPrefix + "G " + Controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString() + " - " + Controller.SavedChartsModel.SelectedSavedChart.ChartName;
            }
        }

        private Dictionary<string, object> getTheme()
        {
            
            // Edge cases: arrays of length 1 or 2 give len -1 or 0, and no pairs are read. A
            // 4-element array gives len 2 and reads only the pair at 1 and 2, so index 3 is never
            // read.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            object[] returnedArr;
            // A non-array result also becomes null through as, and so gives an empty dictionary.
            returnedArr = chart.GetProperty("Theme") as object[];
      
            // The returned array is read as a leading entry followed by name/value pairs, so pairs
            // start at index 1 and the last usable name sits at Length - 2. For example, a
            // 5-element array gives len 3 and reads the pairs at 1/2 and 3/4. A null array gives
            // len 0 and an empty dictionary.
            int len = returnedArr != null ? returnedArr.Length - 2 : 0;
            // The step of 2 keeps i on a name slot, and i + 1 is its value. The bound i <= Length
            // - 2 keeps i + 1 inside the array.
            for (int i = 1; i <= len; i += 2)
            {
                // Pairs with a null name are skipped because a Dictionary key cannot be null. A
                // repeated name would make Add throw.
                if (returnedArr[i] != null)
                {
                    dict.Add(returnedArr[i].ToString(), returnedArr[i + 1]);
                }
            }
            return dict;
        }

        /// <summary>
        /// Stores a string result as the title. Any other result, including null, gives an empty
        /// string, so _chartTitle is never null after this.
        /// </summary>
        private void updateTitle(Object returnValue)
        {
            string titleString = returnValue as string;
            if (titleString != null)
            {
                _chartTitle = titleString;
            }
            else
            {
                _chartTitle = "";
            }
        }

        /// <summary>
        /// Copies theme_id and owner_id from a getTheme dictionary into the shared
        /// _currentThemeInfo. Both null and empty input end with 0/0, which matches the
        /// &lt;Custom&gt; entry that the asynchronous list handler puts first.
        /// </summary>
        private void UpdateTheme(Dictionary<string, object> currentThemeReturnValue)
        {
            if (currentThemeReturnValue != null)
            {
                // The shared theme info is cleared before it is refilled, so a key missing from
                // the reply leaves that part at its cleared value rather than at the previous
                // theme's value.
                _currentThemeInfo.Clear();

                if (currentThemeReturnValue.Count != 0)
                {

                    // Each key is read on its own, so a reply holding only theme_id updates only
                    // the theme id.
                    if(currentThemeReturnValue.ContainsKey("theme_id"))
                    {
                        // The value is converted through its text. Text that is not a number
                        // throws, and GetCurrentChartThemeImplTC has no catch, so the exception
                        // reaches its caller.
                        _currentThemeInfo.ThemeId = Convert.ToInt32((currentThemeReturnValue["theme_id"].ToString()));
                    }
                        
                    if (currentThemeReturnValue.ContainsKey("owner_id"))
                    {
                        _currentThemeInfo.UUID = Convert.ToInt32((currentThemeReturnValue["owner_id"].ToString()));
                    }
                }
                else
                {
                    _currentThemeInfo.ThemeId = 0;
                    _currentThemeInfo.UUID = 0;
                }
            }
            else
            {
                _currentThemeInfo.ThemeId = 0;
                _currentThemeInfo.UUID = 0;
            }
        }


        /// <summary>
        /// Reads the controller's origin into the chart-location picker and, unless service charts
        /// are disabled, starts the theme list request. It does not wait for the reply.
        /// </summary>
        private void GetBusinessModel()
        {
            if (_model == null)
            {
                return;
            }
            // modelLock serialises reads and writes of the wizard model between this control's
            // handlers.
            lock (this.modelLock)
            {
                // The picker is refilled from the controller, so each activation shows what the
                // controller holds, not what was last typed.
                this.rangePickerChartLocation.Init(WizardController.OriginAddress.ToString());
                // The theme list is requested only when the service-backed charts are not
                // disabled. The reply arrives in RenderThemeList.
                if(!ApiRegistrySettings.DisableGExcelSvCharts.Value)
                {
                    this.GetChartsThemeListAsync();
                }
            }
        }

        /// <summary>
        /// Writes the page's current choices to the controller: origin, optional formula cell,
        /// theme, chart settings and security override. Any failure inside is swallowed, so a bad
        /// range leaves every later field unwritten and shows no message.
        /// </summary>
        private void SetBusinessModel()
        {
            if (this._model == null)
            {
                return;
            }
            lock (this.modelLock)
            {
                try
                {
                    // Only the top-left cell of the picked range is kept. For example, B2:D5
                    // becomes B2.
                    ExcelAddress originAddress = new ExcelAddress(this.rangePickerChartLocation.Range, false).Resize(1, 1);
                    WizardController.OriginAddress = originAddress;
                    // The formula cell is stored only while formula linking is on. Turning linking
                    // off keeps the last stored address on the controller.
                    if (Controller.RenderFormula)
                    {
                        ExcelAddress formulaAddress = new ExcelAddress(this.rangePickerFormulaRange.Range, false).Resize(1, 1);
                        WizardController.RenderedFormulaAddress = formulaAddress;
                    }

                    // This can be null when neither radio yields a theme and the combo has no
                    // selection. ManageTheme and the refresh path then read the chart's theme
                    // instead.
                    WizardController.ChartTheme = GetSelectedThemeFromThemeDropDown();

                    WizardController.UpdateChartSettings();
                    // In Word with bookmarks enabled and checked, the override is stored as
                    // "BookMark_" followed by the id, title and value joined by ';'. Otherwise the
                    // text box content is stored as it is.
                    if (ApiRegistrySettings.IsChartBookmarksInWordEnabled && Controller.AppType == ApplicationType.Word && this.checkBoxShowBookmarks.Checked)
                    {
                        TalrotroBookmark currentBookmarkSelected = (TalrotroBookmark)this.comboBoxBookmarks.SelectedItem;

                        // With bookmarks checked but nothing selected, the controller keeps its
                        // previous override.
                        if (currentBookmarkSelected != null)
                        {
                            // For example, id 12, title T and value V give "BookMark_12;T;V".
                            // IsBookMarkCheked later recognises this, because the part before the
                            // first underscore uppercases to BOOKMARK.
                            this.Controller.SecurityOverride = "BookMark_" + currentBookmarkSelected.ContentControlID + ";" + currentBookmarkSelected.ContentControlTitle + ";" + currentBookmarkSelected.ContentControlValue;
                        }
                    }
                    else
                    {
                        Controller.SecurityOverride = this.textBoxSecurityOverride.Text;
                    }

                }

                catch
                {
                }
            }
        }

        /// <summary>
        /// Precedence: the G-default radio, then the Office default radio, then the combo
        /// selection. The result is null when nothing applies, including when a default theme has
        /// not loaded yet.
        /// </summary>
        private ThemeInfo GetSelectedThemeFromThemeDropDown()
        {
            if (this.radiobtnGdefaultTheme.Checked)
            {
                return this._gDefaultTheme;
            }
            else if (this.radiobtnDefaultTheme.Checked)
            {
                return _excelDefaultTheme;
            }
            else if (this._cbxTheme.SelectedItem != null)
            {
                return (ThemeInfo)this._cbxTheme.SelectedItem;
            }
            return null;
        }



        /// <summary>
        /// Written straight to the controller, not through SetBusinessModel.
        /// </summary>
        private void checkBoxSizeAndMoveWithCell_CheckedChanged(object sender, EventArgs e)
        {
            this.WizardController.SizeAndMoveWithCell = this.checkBoxSizeAndMoveWithCell.Checked;
        }

        private void checkBoxFormulaLinking_CheckedChanged(object sender, EventArgs e)
        {
            // The picker is enabled together with RenderFormula, and SetBusinessModel checks
            // RenderFormula before saving the formula cell.
            if (this.checkBoxFormulaLinking.Checked)
            {
                this.rangePickerFormulaRange.Enabled = true;
                Controller.RenderFormula = true;
            }
            else
            {
                this.rangePickerFormulaRange.Enabled = false;
                Controller.RenderFormula = false;
            }
            if (UpdateNavigation != null)
            {
                UpdateNavigation(this, new EventArgs());
            }
        }

        /// <summary>
        /// Entering one picker makes it the only one listening, and the other stops.
        /// </summary>
        private void rangePickerChartLocation_Enter(object sender, EventArgs e)
        {
            this.rangePickerChartLocation.Listen = true;
            this.rangePickerFormulaRange.Listen = false;
        }

        private void rangePickerFormulaRange_Enter(object sender, EventArgs e)
        {
            this.rangePickerChartLocation.Listen = false;
            this.rangePickerFormulaRange.Listen = true;
        }


        /// <summary>
        /// Fires when the ActiveX component has loaded, so chart properties can now be read into
        /// the model.
        /// </summary>
        private void axBlpCompCtrl1_ComponentCreated(object sender, EventArgs e)
        {
            // The model is read before the flag is set. On a first load, CreateChartAndUpdateModel
            // has already set the flag when it sent the create request.
            this.UpdateModelAndControllerWithGraphProps();
            this._componentCreated = true;
        }

        /// <summary>
        /// The hosted mode fills the model, then reads the theme and title synchronously, and only
        /// then marks the chart as created.
        /// </summary>
        private void axBlpCompCtrl1_ComponentCreatedTC(object sender, EventArgs e)
        {
            this.UpdateModelAndControllerWithGraphPropsTC();
            this.GetCurrentChartThemeImplTC(this);
            this._componentCreated = true;
        }


        private void axBlpCompCtrl1_DeleteComponent(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Receives replies to InvokeMethod calls and hands them to the waiting worker threads
        /// through shared fields and events. Only "GetCurrentTheme" and "getChartTitle" are
        /// handled, and replies with other names are ignored.
        /// </summary>
        private void axBlpCompCtrl1_MethodInvoked(object sender, AxBlpCompXLib._IBlpCompCtrlEvents_MethodInvokedEvent e)
        {
            try
            {
                if (e.name != null)
                {
                    if (e.name == "GetCurrentTheme")
                    {
                        if (e.returnValue != null)
                        {
                            // The cast throws if the reply is not a Scripting.Dictionary. The
                            // catch then logs it, the theme event is not set, and the worker waits
                            // the full 30 seconds.
                            Scripting.Dictionary returnDictionary = (Scripting.Dictionary)e.returnValue;
                            _currentThemeInfo.Clear();

                            if (returnDictionary.Count != 0)
                            {

                                object key = "theme_id";
                                object key2 = "owner_id";
                                // Items() returns values in insertion order. The code assumes
                                // theme_id is the first value and owner_id the second, and reads
                                // them by position, not by key.
                                object[] returnedArr = (object[])returnDictionary.Items();

                                // Exists only guards whether a value is read. The value itself is
                                // still taken by position from returnedArr.
                                if (returnDictionary.Exists(ref key))
                                {
                                    // For example, values in insertion order {5, 9} give ThemeId 5
                                    // and UUID 9.
                                    _currentThemeInfo.ThemeId = Convert.ToInt32(returnedArr[0].ToString());
                                }

                                if (returnDictionary.Exists(ref key2))
                                {
                                    _currentThemeInfo.UUID = Convert.ToInt32(returnedArr[1].ToString());
                                }
                            }
                            else
                            {
                                _currentThemeInfo.ThemeId = 0;
                                _currentThemeInfo.UUID = 0;
                            }
                        }
                        else
                        {
                            _currentThemeInfo.ThemeId = 0;
                            _currentThemeInfo.UUID = 0;
                        }

                        // This releases the worker thread blocked in GetCurrentChartThemeImpl. It
                        // runs for every GetCurrentTheme reply, including null and empty ones, so
                        // the waiter returns before the 30-second timeout.
                        _getCurrentThemeRecievedEvent.Set();
                    }
                    else if (e.name == "getChartTitle")
                    {
                        if (e.returnValue != null)
                        {

                            // A non-string reply throws on this cast, so the title event is not
                            // set and the waiter times out.
                            string returnValue = (string)e.returnValue;

                            if (returnValue != null)
                            {
                                _chartTitle = returnValue;
                            }
                            else
                            {
                                _chartTitle = "";
                            }
                        }


                        // The title event can already be closed by ParentForm_FormClosing when the
                        // reply arrives late. Calling Set on a closed handle would throw, so it is
                        // checked first.
                        if (!_getChartTitleRecievedEvent.SafeWaitHandle.IsClosed)
                        {
                            _getChartTitleRecievedEvent.Set();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOGGER.LogException(NLog.LogLevel.Warn, "Exception occurred in axBlpCompCtrl1_MethodInvoked for GetCurrentTheme()", ex);
            }
        }

        /// <summary>
        /// Starts the theme list request without waiting. The list reaches the combo through
        /// RenderThemeList.
        /// </summary>
        private void GetChartsThemeListAsync()
        {
            GExcelServiceAdapter.BeginSendRequestAsync(this.RenderThemeList, new object(), null, GExcelRequestType.ChartThemeListRequest);
        }

        /// <summary>
        /// List-based variant of the theme list handler. Unlike the IAsyncResult handler, it adds
        /// no &lt;Custom&gt; entry, does not marshal to the UI thread and does not call
        /// SetBusinessModel afterwards.
        /// </summary>
        private void RenderThemeList(List<ThemeInfo> themeList)
        {
            try
            {
                if (themeList != null && themeList.Count > 0)
                {
                    this._cbxTheme.Items.Clear();

                    // The G default theme is kept apart from the combo list and is found only
                    // through the IsGDefault flag.
                    this.ThemeList = themeList.FindAll(p => p.IsGDefault != true);
                    this._gDefaultTheme = themeList.Find(p => p.IsGDefault == true);
					
                    this._cbxTheme.Items.AddRange(ThemeList.ToArray());

                    // ExcelChartThemeDefault holds "uuid:themeId". For example, "7:3" matches the
                    // list entry with UUID 7 and theme id 3. Any other number of parts is ignored.
                    if (!string.IsNullOrEmpty(Controller.ExcelChartThemeDefault))
                    {
                        string[] ownerUuidthemeIdPair = Controller.ExcelChartThemeDefault.Split(':');
                        if (ownerUuidthemeIdPair.Length == 2)
                        {
                            // Matching compares text, so "07:3" does not match UUID 7, because 7
                            // is printed as "7".
                            this._excelDefaultTheme = this.ThemeList.Find(p => p.UUID.ToString() == ownerUuidthemeIdPair[0] && p.ThemeId.ToString() == ownerUuidthemeIdPair[1]);
                        }
                    }
                    else
                    {
                        // With no stored default, the G default is used if it is also in the list,
                        // and it is then stored in the same "uuid:themeId" form.
                        this._excelDefaultTheme = this._gDefaultTheme == null ? null : this.ThemeList.Find(p => p.UUID == this._gDefaultTheme.UUID && p.ThemeId == this._gDefaultTheme.ThemeId);
                        if (this._excelDefaultTheme != null)
                        {
                            Controller.ExcelChartThemeDefault = this._excelDefaultTheme.UUID.ToString() + ":" + this._excelDefaultTheme.ThemeId.ToString();
                        }
                    }
                }
            }

            catch (System.Exception e)
            {
                // Errors are shown next to the theme combo and logged. SetError also writes the
                // model.
                SetError(e.Message);
            }
        }

        private void RenderThemeList(IAsyncResult result)
        {
            // The service reply can arrive on another thread, so the handler posts itself back to
            // the UI thread before touching the combo box.
            if (this.InvokeRequired)
            {
                ChartServiceCallbackDelegate callback = new ChartServiceCallbackDelegate(RenderThemeList);
                object[] args = new object[1];
                args[0] = result;
                // Invoke blocks the service thread until the UI thread has rebuilt the list and
                // written the model.
                this.Invoke(callback, args);
            }
            else
            {
                try
                {
                    // The result is cast to the list type. A different type throws, and the catch
                    // reports it through SetError.
                    List<ThemeInfo> themeList = (List<ThemeInfo>)GExcelServiceAdapter.EndSendRequestAsync(result);
                    if (themeList != null && themeList.Count > 0)
                    {
                        // Clearing the items drops any selection, which can raise
                        // _cbxTheme_SelectedIndexChanged with a null item. That handler writes the
                        // model and returns before any rebuild.
                        this._cbxTheme.Items.Clear();

                        var serviceThemes = themeList.FindAll(p => p.IsGDefault != true);

                        this.ThemeList.Clear();
                        // A "<Custom>" entry with UUID 0 and theme id 0 is always placed first,
                        // ahead of the service themes.
                        this.ThemeList.Add(new ThemeInfo(0, 0, "<Custom>", "custom", false));
                        this.ThemeList.AddRange(serviceThemes);
                        
                        
                        this._gDefaultTheme = themeList.Find(p => p.IsGDefault == true);

                        this._cbxTheme.Items.AddRange(ThemeList.ToArray());

                        if (!string.IsNullOrEmpty(Controller.ExcelChartThemeDefault))
                        {
                            string[] ownerUuidthemeIdPair = Controller.ExcelChartThemeDefault.Split(':');
                            if (ownerUuidthemeIdPair.Length == 2)
                            {
                                this._excelDefaultTheme = this.ThemeList.Find(p => p.UUID.ToString() == ownerUuidthemeIdPair[0] && p.ThemeId.ToString() == ownerUuidthemeIdPair[1]);
                            }
                        }
                        else
                        {
                            // ThemeList excludes entries flagged IsGDefault, so this finds a match
                            // only when the G default's pair also came back as an unflagged entry.
                            this._excelDefaultTheme = this._gDefaultTheme == null ? null : this.ThemeList.Find(p => p.UUID == this._gDefaultTheme.UUID && p.ThemeId == this._gDefaultTheme.ThemeId);
                            if (this._excelDefaultTheme != null)
                            {
                                Controller.ExcelChartThemeDefault = this._excelDefaultTheme.UUID.ToString() + ":" + this._excelDefaultTheme.ThemeId.ToString();
                            }
                        }
                    }

                    // The model is refreshed even when the list is empty, so the controller's
                    // theme reflects the current radio and combo state.
                    SetBusinessModel();
                }
                catch (System.Exception e)
                {
                    SetError(e.Message);
                }
            }
        }


        /// <summary>
        /// Shows the message next to the theme combo and logs it. Whether the call must be
        /// marshalled is decided by the combo's thread.
        /// </summary>
        private void SetError(string errorMessage)
        {
            if (_cbxTheme.InvokeRequired)
            {
                SetErrorCallback callback = new SetErrorCallback(SetError);
                this.Invoke(callback, new object[] { errorMessage });
            }
            else
            {
                this.errorProvider.SetError(this._cbxTheme, errorMessage);
                LOGGER.Warn("Error in GGateway Request/Response: " + errorMessage);
            }
            // This runs on both the calling thread and the marshalled call, so SetBusinessModel
            // can run twice when called off the UI thread.
            this.SetBusinessModel();
        }


        /// <summary>
        /// The button state is updated first. The model write follows, so Controller.ChartTheme
        /// holds the new choice before the theme-only rebuild reads it.
        /// </summary>
        private void _cbxTheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateSetExcelDefaultThemeSetterProperty();
          
            this.SetBusinessModel();

            // For example, with the chart at UUID 7 and theme 3, a selection of 7/4 fails the UUID
            // test, passes the theme id test and reloads. A selection of 7/3 does nothing.
            ThemeInfo selectedTheme = (ThemeInfo)this._cbxTheme.SelectedItem;

            if (selectedTheme == null)
            {
                return;
            }

            // The chart is rebuilt only when the selection differs from the chart's current theme
            // in UUID or theme id, which avoids a reload when the selection merely follows the
            // chart.
            if (this._currentThemeInfo.UUID != selectedTheme.UUID)
            {
                this.CreateChartAndUpdateModel(true);
            }
            else if (this._currentThemeInfo.ThemeId != selectedTheme.ThemeId)
            {
                this.CreateChartAndUpdateModel(true);
            }
        }

        /// <summary>
        /// Makes the combo's current selection the Office default. It takes effect at once in
        /// _excelDefaultTheme, and the button state is then recomputed against the new stored text.
        /// </summary>
        private void _btnDefaultTheme_Click(object sender, EventArgs e)
        {
            ThemeInfo selectedTheme = (ThemeInfo)this._cbxTheme.SelectedItem;
            this._excelDefaultTheme = selectedTheme;
            // A null selection clears the stored default. Otherwise it is saved as "uuid:themeId".
            Controller.ExcelChartThemeDefault = selectedTheme == null ? null : selectedTheme.UUID.ToString() + ":" + selectedTheme.ThemeId.ToString();

            UpdateSetExcelDefaultThemeSetterProperty();  

            this.SetBusinessModel();
        }


        private void _radiobtnUserDefaultTheme_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radiobtnUserDefaultTheme.Checked)
            {
                this._cbxTheme.Enabled = true;
                this._btnDefaultTheme.Enabled = true;
                // During ViewActivated the user default radio is checked by code, and this flag
                // skips the model update that the radio change would otherwise trigger.
                if (_activatingView == false)
                {
                    UpdateSetExcelDefaultThemeSetterProperty();   
                    this.SetBusinessModel();
                }
            }
        }

        /// <summary>
        /// Office Default locks the combo to the stored default. The chart is not rebuilt here
        /// directly, but moving the selection raises _cbxTheme_SelectedIndexChanged, which rebuilds
        /// when the ids differ.
        /// </summary>
        private void _radiobtnDefaultTheme_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radiobtnDefaultTheme.Checked)
            {
                this._cbxTheme.Enabled = false;
                this._btnDefaultTheme.Enabled = false;
                this.setExcelDefaultThemeSelection();
            }
        }

        private void setExcelDefaultThemeSelection()
        {
            // IndexOf returns -1 when the default is not among the combo items, and indexing with
            // -1 throws.
            object themeSelection = this._excelDefaultTheme == null ? null : this._cbxTheme.Items[this._cbxTheme.Items.IndexOf(this._excelDefaultTheme)];
            if (themeSelection != null)
            {
                this._cbxTheme.SelectedItem = themeSelection;
            }
            else
            {
                this._cbxTheme.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Unlike the Office Default radio, this forces a theme-only rebuild after moving the
        /// selection, even when the selection did not change.
        /// </summary>
        private void _radiobtnGdefaultTheme_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radiobtnGdefaultTheme.Checked)
            {
                this._cbxTheme.Enabled = false;
                // The G default is looked up in ThemeList, which excludes flagged entries. A match
                // is found only when the same pair also appears as an unflagged entry.
                ThemeInfo themeSelection = this._gDefaultTheme == null ? null : this.ThemeList.Find(p => p.UUID == this._gDefaultTheme.UUID && p.ThemeId == this._gDefaultTheme.ThemeId);
                int index = (themeSelection == null ? -1 : this._cbxTheme.Items.IndexOf(themeSelection));
                // SelectedItem receives an int here. The lines below then set the real item or
                // clear the selection.
                this._cbxTheme.SelectedItem = index;
                if (index != -1)
                {
                    this._cbxTheme.SelectedItem = this._cbxTheme.Items[index];
                }
                else
                {
                    this._cbxTheme.SelectedIndex = -1;
                }

                this.CreateChartAndUpdateModel(true);
            }
        }

        /// <summary>
        /// Called through Invoke from the worker routines, so the title is assigned on the UI
        /// thread.
        /// </summary>
        private void SetChartName(string chartName)
        {
            this._chartTitle = chartName;
        }

        /// <summary>
        /// Moves the combo to the entry with the same UUID and theme id, or clears the selection
        /// when none matches. For example, a reply of 0/0 selects &lt;Custom&gt; when that entry is
        /// in the list.
        /// </summary>
        private void SetThemeSelectedToChartCurrentTheme(ThemeInfo currentTheme)
        {

            ThemeInfo themeSelection = this.ThemeList.Find(p => p.UUID == currentTheme.UUID && p.ThemeId == currentTheme.ThemeId);

            // Skips re-selecting when the combo already shows this theme's name, so no extra
            // SelectedIndexChanged is raised.
            if (themeSelection != null && _cbxTheme.SelectedItem != null && _cbxTheme.SelectedItem.ToString() == themeSelection.ThemeName)
                return; // Early exit if no theme change is necessary

            // IndexOf finds the exact instance from ThemeList. That works because the combo items
            // were added from ThemeList.ToArray().
            int index = (themeSelection == null ? -1 : this._cbxTheme.Items.IndexOf(themeSelection));
            if (index != -1)
            {
                this._cbxTheme.SelectedItem = this._cbxTheme.Items[index];
            }
            else
            {
                this._cbxTheme.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Recomputes whether the "Set Office Default" button is usable. For example, with "7:3"
        /// stored, a selection of 7/3 disables it, while 7/4 or no selection keeps it enabled. With
        /// the user radio off, the button is always disabled.
        /// </summary>
        private void UpdateSetExcelDefaultThemeSetterProperty()
        {
            if (this.radiobtnUserDefaultTheme.Checked)
            {
                this._btnDefaultTheme.Enabled = true;

                var SelectedTheme = (ThemeInfo)this._cbxTheme.SelectedItem;
                // The "Set Office Default" button stays enabled unless the selected theme already
                // equals the stored default.
                if (SelectedTheme == null || SelectedTheme.UUID.ToString() + ":" + SelectedTheme.ThemeId.ToString() != Controller.ExcelChartThemeDefault)
                {
                    this._btnDefaultTheme.Enabled = true;
                }
                else
                {
                    this._btnDefaultTheme.Enabled = false;
                }
            }
            else
            {
                this._btnDefaultTheme.Enabled = false;
            }
        }
        private void sectionPanelPreviewOption_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Applies whatever the override box or bookmark combo currently holds to the preview.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            this.ApplyOverridingSecurityToChartPreview();
        }

        /// <summary>
        /// Reads the override from the bookmark combo or the text box, saves it on the controller,
        /// then pushes it to the preview through the current mode's setter. In bookmark mode the
        /// chart gets only the bookmark's value, while the controller gets the full "BookMark_"
        /// string.
        /// </summary>
        private void ApplyOverridingSecurityToChartPreview()
        {
            ArrayList securities = new ArrayList();
            ArrayList securityFields = new ArrayList();


            string newSecOverride = string.Empty;

            if (ApiRegistrySettings.IsChartBookmarksInWordEnabled && Controller.AppType == ApplicationType.Word && this.checkBoxShowBookmarks.Checked)
            {
                TalrotroBookmark currentBookmarkSelected = (TalrotroBookmark)this.comboBoxBookmarks.SelectedItem;

                if (currentBookmarkSelected != null)
                {
                    newSecOverride = currentBookmarkSelected.ContentControlValue;
                    Controller.SecurityOverride = "BookMark_" + currentBookmarkSelected.ContentControlID + ";" + currentBookmarkSelected.ContentControlTitle + ";" + currentBookmarkSelected.ContentControlValue;
                }
            }
            else
            {
                newSecOverride = this.textBoxSecurityOverride.Text;
                Controller.SecurityOverride = newSecOverride;
            }

            // An empty override, or the "Primary Ticker" placeholder, is saved to the controller
            // but not applied to the preview.
            if (string.IsNullOrEmpty(newSecOverride) || newSecOverride == "Primary Ticker")
            {
                return;
            }

            if (ApiRegistrySettings.IsEnabledTcHost)
            {
                ApplySecurityToControlTC(securities, securityFields, newSecOverride, this.cbAutoLink.Checked);
            }
            else
            {
                ApplySecurityToControl(securities, securityFields, newSecOverride, this.cbAutoLink.Checked);
            }
        }

        private void ApplySecurityToControl(ArrayList securities, ArrayList securityFields, string secOverride, bool isAutoLinkSecurity = false)
        {
            // The override replaces the chart's whole security list with this one security.
            securities.Add(secOverride);

            // The ActiveX property takes an object array, so an override X is sent as {X}.
            this.axBlpCompCtrl1.SetProperty("securities", securities.ToArray());
        }

        /// <summary>
        /// Hosted variant: the override X is sent as the name/value list {"Securities", {X}}
        /// through the wrapper's SetProperties.
        /// </summary>
        private void ApplySecurityToControlTC(ArrayList securities, ArrayList securityFields, string secOverride, bool isAutoLinkSecurity = false)
        {
            ArrayList properties = new ArrayList();


            securities.Add(secOverride);
            properties.Add("Securities");
            properties.Add(securities.ToArray());
            
            


            //Force component to update and apply the override
            this.chart.SetProperties(properties.ToArray());
        }

        /// <summary>
        /// Any parse failure, including an empty box, resets the controller height to the fallback,
        /// while the text box keeps what was typed.
        /// </summary>
        private void ChartHeightTextbox_TextChanged(object sender, EventArgs e)
        {
            if (Controller == null)
            {
                return;
            }

            try
            {
                Controller.ChartControlHeight = Convert.ToInt32(this.ChartControlHeightTextbox.Text.ToString());
            }
            catch
            {
                // Text that is not a number falls back to the registry height in the hosted mode,
                // or 216, which matches the designer default.
                Controller.ChartControlHeight = ApiRegistrySettings.IsEnabledTcHost ? ApiRegistrySettings.ChartHeight : 216;
            }
        }

        private void ChartHeightTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Letters, symbols, whitespace and punctuation are blocked. Digits and control keys
            // such as Backspace still pass.
            if (Char.IsLetter(e.KeyChar) || Char.IsSymbol(e.KeyChar) || Char.IsWhiteSpace(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same rules as the height box: empty or non-numeric text resets the controller width to
        /// the fallback.
        /// </summary>
        private void ChartWidthTextBox_TextChanged(object sender, EventArgs e)
        {
            if (Controller == null)
            {
                return;
            }

            try
            {
                Controller.ChartControlWidth = Convert.ToInt32(this.ChartControlWidthTextbox.Text.ToString());
            }
            catch
            {
                // Text that is not a number falls back to the registry width in the hosted mode,
                // or 368, which matches the designer default.
                Controller.ChartControlWidth = ApiRegistrySettings.IsEnabledTcHost ? ApiRegistrySettings.ChartWidth: 368;
            }
        }

        private void ChartWidthTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Uses the same key filter as the height box, so only digits and control keys reach
            // the text.
            if (Char.IsLetter(e.KeyChar) || Char.IsSymbol(e.KeyChar) || Char.IsWhiteSpace(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void ChartControlChangeSizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only swaps which input is visible. The stored override changes when a bookmark is
        /// selected, when the model is next written or when Apply is pressed.
        /// </summary>
        private void checkBoxShowBookmarks_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxShowBookmarks.Checked)
            {
                this.textBoxSecurityOverride.Visible = false;
                this.comboBoxBookmarks.Visible = true;
            }
            else
            {
                this.textBoxSecurityOverride.Visible = true;
                this.comboBoxBookmarks.Visible = false;
            }
        }

        private void comboBoxBookmarks_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // SelectedItem is null when nothing is selected. The cast then gives null, and the
                // controller's bookmark is cleared.
                TalrotroBookmark currentBookmarkSelected = (TalrotroBookmark)this.comboBoxBookmarks.SelectedItem;
                // The bookmark is stored even when the checkbox is off, but the override string is
                // written only while bookmarks are in use.
                WizardController.TalrotroBookmark = currentBookmarkSelected;

                if (currentBookmarkSelected != null && this.checkBoxShowBookmarks.Checked)
                {
                    WizardController.SecurityOverride = "BookMark_" + currentBookmarkSelected.ContentControlID + ";" + currentBookmarkSelected.ContentControlTitle + ";" + currentBookmarkSelected.ContentControlValue;
                }
            }

            catch
            {
                
                LOGGER.Warn("Error while selecting a valid Bookmarks in Bookmarks combobox.");
            }
        }

        private void cbfooterText_CheckedChanged(object sender, EventArgs e)
        {
            // Stored as the text "True" or "False", the same form InitializeController reads back
            // for this checkbox.
            this.WizardController.HideFooterText = cbfooterText.Checked ? "True":"False";
        }

        private void cbFooterDate_CheckedChanged(object sender, EventArgs e)
        {
            this.WizardController.HideFooterDate = cbFooterDate.Checked ? "True" : "False"; 
        }

        private void cbAutoLink_CheckedChanged(object sender, EventArgs e)
        {
            // Same text form as the footer flags. InitializeController changes the checkbox only
            // for these exact two values.
            this.WizardController.AutoLinkSecurity = cbAutoLink.Checked ? "True" : "False"; 
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private Talrotro.OfficeTools.Controls.SectionPanel _originGroup;
        private WizardControls.RangePicker rangePickerChartLocation;
        private Talrotro.OfficeTools.Controls.SectionPanel sectionPanel1;
        private System.Windows.Forms.CheckBox checkBoxSizeAndMoveWithCell;
        private WizardControls.WizardErrorProvider errorProvider;
        private Talrotro.OfficeTools.Controls.SectionPanel sectionPanelFormulaOption;
        private WizardControls.RangePicker rangePickerFormulaRange;
        private System.Windows.Forms.CheckBox checkBoxFormulaLinking;
        private System.Windows.Forms.Label label1;
        private Talrotro.OfficeTools.Controls.SectionPanel sectionPanelPreviewOption;
        private AxBlpCompXLib.AxBlpCompCtrl axBlpCompCtrl1;
        private System.Windows.Forms.Panel _panelLoadingChart;
        private System.Windows.Forms.Label label2;
        private Talrotro.OfficeTools.Controls.SectionPanel _sectionPanelThemeOptions;
        private System.Windows.Forms.Button _btnDefaultTheme;
        private System.Windows.Forms.ComboBox _cbxTheme;
        private System.Windows.Forms.RadioButton radiobtnDefaultTheme;
        private System.Windows.Forms.RadioButton radiobtnGdefaultTheme;
        private System.Windows.Forms.RadioButton radiobtnUserDefaultTheme;
        private Talrotro.OfficeTools.Controls.SectionPanel sectionPanelSecurityOverride;
        private System.Windows.Forms.TextBox textBoxSecurityOverride;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.TextBox ChartControlWidthTextbox;
        private System.Windows.Forms.TextBox ChartControlHeightTextbox;
        private System.Windows.Forms.Label ChartControlWidthLabel;
        private System.Windows.Forms.Label ChartControlHeightLabel;
        private System.Windows.Forms.Panel ChartControlSizingSectionPanel;
        private System.Windows.Forms.CheckBox checkBoxShowBookmarks;
        private System.Windows.Forms.ComboBox comboBoxBookmarks;
        private Talrotro.OfficeTools.Controls.SectionPanel _spExportOption;
        private System.Windows.Forms.CheckBox cbFooterDate;
        private System.Windows.Forms.CheckBox cbfooterText;
        private System.Windows.Forms.CheckBox cbAutoLink;

        /// <summary>
        /// Designer dispose pattern. The base class also disposes the child controls, including the
        /// ActiveX host.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The sections start in the Excel arrangement, the override, export and
        /// loading panels start hidden until the layout methods show them, and the user-default
        /// theme radio starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartWizardLayoutControl));
            this.sectionPanelSecurityOverride = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.cbAutoLink = new System.Windows.Forms.CheckBox();
            this.checkBoxShowBookmarks = new System.Windows.Forms.CheckBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.comboBoxBookmarks = new System.Windows.Forms.ComboBox();
            this.textBoxSecurityOverride = new System.Windows.Forms.TextBox();
            this._spExportOption = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.cbFooterDate = new System.Windows.Forms.CheckBox();
            this.cbfooterText = new System.Windows.Forms.CheckBox();
            this.sectionPanelFormulaOption = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.rangePickerFormulaRange = new WizardControls.RangePicker();
            this.checkBoxFormulaLinking = new System.Windows.Forms.CheckBox();
            this.sectionPanel1 = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.ChartControlSizingSectionPanel = new System.Windows.Forms.Panel();
            this.ChartControlWidthLabel = new System.Windows.Forms.Label();
            this.ChartControlWidthTextbox = new System.Windows.Forms.TextBox();
            this.ChartControlHeightLabel = new System.Windows.Forms.Label();
            this.ChartControlHeightTextbox = new System.Windows.Forms.TextBox();
            this.checkBoxSizeAndMoveWithCell = new System.Windows.Forms.CheckBox();
            this._sectionPanelThemeOptions = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.radiobtnDefaultTheme = new System.Windows.Forms.RadioButton();
            this.radiobtnGdefaultTheme = new System.Windows.Forms.RadioButton();
            this.radiobtnUserDefaultTheme = new System.Windows.Forms.RadioButton();
            this._btnDefaultTheme = new System.Windows.Forms.Button();
            this._cbxTheme = new System.Windows.Forms.ComboBox();
            this.sectionPanelPreviewOption = new Talrotro.OfficeTools.Controls.SectionPanel();
            this._panelLoadingChart = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.axBlpCompCtrl1 = new AxBlpCompXLib.AxBlpCompCtrl();
            this._originGroup = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.rangePickerChartLocation = new WizardControls.RangePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.errorProvider = new WizardControls.WizardErrorProvider();
            this.sectionPanelSecurityOverride.SuspendLayout();
            this._spExportOption.SuspendLayout();
            this.sectionPanelFormulaOption.SuspendLayout();
            this.sectionPanel1.SuspendLayout();
            this.ChartControlSizingSectionPanel.SuspendLayout();
            this._sectionPanelThemeOptions.SuspendLayout();
            this.sectionPanelPreviewOption.SuspendLayout();
            this._panelLoadingChart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axBlpCompCtrl1)).BeginInit();
            this._originGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // sectionPanelSecurityOverride
            // 
            this.sectionPanelSecurityOverride.Controls.Add(this.cbAutoLink);
            this.sectionPanelSecurityOverride.Controls.Add(this.checkBoxShowBookmarks);
            this.sectionPanelSecurityOverride.Controls.Add(this.buttonApply);
            this.sectionPanelSecurityOverride.Controls.Add(this.comboBoxBookmarks);
            this.sectionPanelSecurityOverride.Controls.Add(this.textBoxSecurityOverride);
            this.sectionPanelSecurityOverride.Location = new System.Drawing.Point(359, 10);
            this.sectionPanelSecurityOverride.Name = "sectionPanelSecurityOverride";
            this.sectionPanelSecurityOverride.Section = "Overriding Security";
            this.sectionPanelSecurityOverride.Size = new System.Drawing.Size(294, 68);
            this.sectionPanelSecurityOverride.TabIndex = 5;
            this.sectionPanelSecurityOverride.Visible = false;
            // 
            // cbAutoLink
            // 
            this.cbAutoLink.AutoSize = true;
            this.cbAutoLink.Location = new System.Drawing.Point(172, 43);
            this.cbAutoLink.Name = "cbAutoLink";
            this.cbAutoLink.Size = new System.Drawing.Size(125, 17);
            this.cbAutoLink.TabIndex = 11;
            this.cbAutoLink.Text = "Link Same Securities";
            this.cbAutoLink.UseVisualStyleBackColor = true;
            this.cbAutoLink.Visible = false;
            this.cbAutoLink.CheckedChanged += new System.EventHandler(this.cbAutoLink_CheckedChanged);
            // 
            // checkBoxShowBookmarks
            // 
            this.checkBoxShowBookmarks.AutoSize = true;
            this.checkBoxShowBookmarks.Location = new System.Drawing.Point(20, 43);
            this.checkBoxShowBookmarks.Name = "checkBoxShowBookmarks";
            this.checkBoxShowBookmarks.Size = new System.Drawing.Size(149, 17);
            this.checkBoxShowBookmarks.TabIndex = 10;
            this.checkBoxShowBookmarks.Text = "Use Talrotro &Bookmark";
            this.checkBoxShowBookmarks.UseVisualStyleBackColor = true;
            this.checkBoxShowBookmarks.Visible = false;
            this.checkBoxShowBookmarks.CheckedChanged += new System.EventHandler(this.checkBoxShowBookmarks_CheckedChanged);
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(237, 17);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(43, 21);
            this.buttonApply.TabIndex = 7;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // comboBoxBookmarks
            // 
            this.comboBoxBookmarks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBookmarks.FormattingEnabled = true;
            this.comboBoxBookmarks.Location = new System.Drawing.Point(20, 18);
            this.comboBoxBookmarks.Name = "comboBoxBookmarks";
            this.comboBoxBookmarks.Size = new System.Drawing.Size(211, 21);
            this.comboBoxBookmarks.TabIndex = 9;
            this.comboBoxBookmarks.Visible = false;
            this.comboBoxBookmarks.SelectedIndexChanged += new System.EventHandler(this.comboBoxBookmarks_SelectedIndexChanged);
            // 
            // textBoxSecurityOverride
            // 
            this.textBoxSecurityOverride.Location = new System.Drawing.Point(20, 18);
            this.textBoxSecurityOverride.Name = "textBoxSecurityOverride";
            this.textBoxSecurityOverride.Size = new System.Drawing.Size(211, 20);
            this.textBoxSecurityOverride.TabIndex = 6;
            this.textBoxSecurityOverride.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSecurityOverride_KeyUp);
            // 
            // _spExportOption
            // 
            this._spExportOption.Controls.Add(this.cbFooterDate);
            this._spExportOption.Controls.Add(this.cbfooterText);
            this._spExportOption.Location = new System.Drawing.Point(15, 10);
            this._spExportOption.Name = "_spExportOption";
            this._spExportOption.Section = "Chart Export Option";
            this._spExportOption.Size = new System.Drawing.Size(294, 40);
            this._spExportOption.TabIndex = 6;
            this._spExportOption.Visible = false;
            // 
            // cbFooterDate
            // 
            this.cbFooterDate.AutoSize = true;
            this.cbFooterDate.Location = new System.Drawing.Point(154, 16);
            this.cbFooterDate.Name = "cbFooterDate";
            this.cbFooterDate.Size = new System.Drawing.Size(110, 17);
            this.cbFooterDate.TabIndex = 11;
            this.cbFooterDate.Text = "Hide Footer  &Date";
            this.cbFooterDate.UseVisualStyleBackColor = true;
            this.cbFooterDate.CheckedChanged += new System.EventHandler(this.cbFooterDate_CheckedChanged);
            // 
            // cbfooterText
            // 
            this.cbfooterText.AutoSize = true;
            this.cbfooterText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cbfooterText.Location = new System.Drawing.Point(5, 16);
            this.cbfooterText.Name = "cbfooterText";
            this.cbfooterText.Size = new System.Drawing.Size(105, 17);
            this.cbfooterText.TabIndex = 10;
            this.cbfooterText.Text = "Hide Footer &Text";
            this.cbfooterText.UseVisualStyleBackColor = true;
            this.cbfooterText.CheckedChanged += new System.EventHandler(this.cbfooterText_CheckedChanged);
            // 
            // sectionPanelFormulaOption
            // 
            this.sectionPanelFormulaOption.Controls.Add(this.rangePickerFormulaRange);
            this.sectionPanelFormulaOption.Controls.Add(this.checkBoxFormulaLinking);
            this.sectionPanelFormulaOption.Location = new System.Drawing.Point(362, 21);
            this.sectionPanelFormulaOption.Name = "sectionPanelFormulaOption";
            this.sectionPanelFormulaOption.Section = "Formula option";
            this.sectionPanelFormulaOption.Size = new System.Drawing.Size(294, 69);
            this.sectionPanelFormulaOption.TabIndex = 3;
            // 
            // rangePickerFormulaRange
            // 
            this.rangePickerFormulaRange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rangePickerFormulaRange.EditingControlDataGridView = null;
            this.rangePickerFormulaRange.EditingControlFormattedValue = "";
            this.rangePickerFormulaRange.EditingControlRowIndex = 0;
            this.rangePickerFormulaRange.EditingControlValueChanged = false;
            this.rangePickerFormulaRange.Enabled = false;
            this.rangePickerFormulaRange.Listen = false;
            this.rangePickerFormulaRange.Location = new System.Drawing.Point(20, 36);
            this.rangePickerFormulaRange.Name = "rangePickerFormulaRange";
            this.rangePickerFormulaRange.Range = "";
            this.rangePickerFormulaRange.Size = new System.Drawing.Size(260, 21);
            this.rangePickerFormulaRange.TabIndex = 5;
            this.rangePickerFormulaRange.Enter += new System.EventHandler(this.rangePickerFormulaRange_Enter);
            // 
            // checkBoxFormulaLinking
            // 
            this.checkBoxFormulaLinking.AutoSize = true;
            this.checkBoxFormulaLinking.Location = new System.Drawing.Point(20, 16);
            this.checkBoxFormulaLinking.Name = "checkBoxFormulaLinking";
            this.checkBoxFormulaLinking.Size = new System.Drawing.Size(177, 17);
            this.checkBoxFormulaLinking.TabIndex = 2;
            this.checkBoxFormulaLinking.Text = "Render formula for chart linkage";
            this.checkBoxFormulaLinking.UseVisualStyleBackColor = true;
            this.checkBoxFormulaLinking.CheckedChanged += new System.EventHandler(this.checkBoxFormulaLinking_CheckedChanged);
            // 
            // sectionPanel1
            // 
            this.sectionPanel1.Controls.Add(this.ChartControlSizingSectionPanel);
            this.sectionPanel1.Controls.Add(this.checkBoxSizeAndMoveWithCell);
            this.sectionPanel1.Location = new System.Drawing.Point(15, 88);
            this.sectionPanel1.Name = "sectionPanel1";
            this.sectionPanel1.Section = "Placement Options";
            this.sectionPanel1.Size = new System.Drawing.Size(294, 69);
            this.sectionPanel1.TabIndex = 2;
            // 
            // ChartControlSizingSectionPanel
            // 
            this.ChartControlSizingSectionPanel.Controls.Add(this.ChartControlWidthLabel);
            this.ChartControlSizingSectionPanel.Controls.Add(this.ChartControlWidthTextbox);
            this.ChartControlSizingSectionPanel.Controls.Add(this.ChartControlHeightLabel);
            this.ChartControlSizingSectionPanel.Controls.Add(this.ChartControlHeightTextbox);
            this.ChartControlSizingSectionPanel.Location = new System.Drawing.Point(3, 32);
            this.ChartControlSizingSectionPanel.Name = "ChartControlSizingSectionPanel";
            this.ChartControlSizingSectionPanel.Size = new System.Drawing.Size(288, 33);
            this.ChartControlSizingSectionPanel.TabIndex = 2;
            // 
            // ChartControlWidthLabel
            // 
            this.ChartControlWidthLabel.AutoSize = true;
            this.ChartControlWidthLabel.Location = new System.Drawing.Point(14, 14);
            this.ChartControlWidthLabel.Name = "ChartControlWidthLabel";
            this.ChartControlWidthLabel.Size = new System.Drawing.Size(38, 13);
            this.ChartControlWidthLabel.TabIndex = 7;
            this.ChartControlWidthLabel.Text = "Width:";
            // 
            // ChartControlWidthTextbox
            // 
            this.ChartControlWidthTextbox.Location = new System.Drawing.Point(53, 10);
            this.ChartControlWidthTextbox.Name = "ChartControlWidthTextbox";
            this.ChartControlWidthTextbox.Size = new System.Drawing.Size(39, 20);
            this.ChartControlWidthTextbox.TabIndex = 3;
            this.ChartControlWidthTextbox.Text = "368";
            this.ChartControlWidthTextbox.TextChanged += new System.EventHandler(this.ChartWidthTextBox_TextChanged);
            this.ChartControlWidthTextbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChartWidthTextbox_KeyPress);
            // 
            // ChartControlHeightLabel
            // 
            this.ChartControlHeightLabel.AutoSize = true;
            this.ChartControlHeightLabel.Location = new System.Drawing.Point(112, 14);
            this.ChartControlHeightLabel.Name = "ChartControlHeightLabel";
            this.ChartControlHeightLabel.Size = new System.Drawing.Size(41, 13);
            this.ChartControlHeightLabel.TabIndex = 6;
            this.ChartControlHeightLabel.Text = "Height:";
            // 
            // ChartControlHeightTextbox
            // 
            this.ChartControlHeightTextbox.Location = new System.Drawing.Point(154, 10);
            this.ChartControlHeightTextbox.Name = "ChartControlHeightTextbox";
            this.ChartControlHeightTextbox.Size = new System.Drawing.Size(39, 20);
            this.ChartControlHeightTextbox.TabIndex = 4;
            this.ChartControlHeightTextbox.Text = "216";
            this.ChartControlHeightTextbox.TextChanged += new System.EventHandler(this.ChartHeightTextbox_TextChanged);
            this.ChartControlHeightTextbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChartHeightTextbox_KeyPress);
            // 
            // checkBoxSizeAndMoveWithCell
            // 
            this.checkBoxSizeAndMoveWithCell.AutoSize = true;
            this.checkBoxSizeAndMoveWithCell.Location = new System.Drawing.Point(17, 17);
            this.checkBoxSizeAndMoveWithCell.Name = "checkBoxSizeAndMoveWithCell";
            this.checkBoxSizeAndMoveWithCell.Size = new System.Drawing.Size(142, 17);
            this.checkBoxSizeAndMoveWithCell.TabIndex = 2;
            this.checkBoxSizeAndMoveWithCell.Text = "&Size and Move With Cell";
            this.checkBoxSizeAndMoveWithCell.UseVisualStyleBackColor = true;
            this.checkBoxSizeAndMoveWithCell.CheckedChanged += new System.EventHandler(this.checkBoxSizeAndMoveWithCell_CheckedChanged);
            // 
            // _sectionPanelThemeOptions
            // 
            this._sectionPanelThemeOptions.Controls.Add(this.radiobtnDefaultTheme);
            this._sectionPanelThemeOptions.Controls.Add(this.radiobtnGdefaultTheme);
            this._sectionPanelThemeOptions.Controls.Add(this.radiobtnUserDefaultTheme);
            this._sectionPanelThemeOptions.Controls.Add(this._btnDefaultTheme);
            this._sectionPanelThemeOptions.Controls.Add(this._cbxTheme);
            this._sectionPanelThemeOptions.Location = new System.Drawing.Point(359, 88);
            this._sectionPanelThemeOptions.Name = "_sectionPanelThemeOptions";
            this._sectionPanelThemeOptions.Section = "Theme Options";
            this._sectionPanelThemeOptions.Size = new System.Drawing.Size(294, 69);
            this._sectionPanelThemeOptions.TabIndex = 3;
            // 
            // radiobtnDefaultTheme
            // 
            this.radiobtnDefaultTheme.AutoSize = true;
            this.radiobtnDefaultTheme.Location = new System.Drawing.Point(106, 48);
            this.radiobtnDefaultTheme.Name = "radiobtnDefaultTheme";
            this.radiobtnDefaultTheme.Size = new System.Drawing.Size(90, 17);
            this.radiobtnDefaultTheme.TabIndex = 10;
            this.radiobtnDefaultTheme.Text = "Office Default";
            this.radiobtnDefaultTheme.UseVisualStyleBackColor = true;
            this.radiobtnDefaultTheme.CheckedChanged += new System.EventHandler(this._radiobtnDefaultTheme_CheckedChanged);
            // 
            // radiobtnGdefaultTheme
            // 
            this.radiobtnGdefaultTheme.AutoSize = true;
            this.radiobtnGdefaultTheme.Location = new System.Drawing.Point(17, 48);
            this.radiobtnGdefaultTheme.Name = "radiobtnGdefaultTheme";
            this.radiobtnGdefaultTheme.Size = new System.Drawing.Size(70, 17);
            this.radiobtnGdefaultTheme.TabIndex = 9;
            this.radiobtnGdefaultTheme.Text = "G-Default";
            this.radiobtnGdefaultTheme.UseVisualStyleBackColor = true;
            this.radiobtnGdefaultTheme.CheckedChanged += new System.EventHandler(this._radiobtnGdefaultTheme_CheckedChanged);
            // 
            // radiobtnUserDefaultTheme
            // 
            this.radiobtnUserDefaultTheme.AutoSize = true;
            this.radiobtnUserDefaultTheme.Checked = true;
            this.radiobtnUserDefaultTheme.Location = new System.Drawing.Point(17, 17);
            this.radiobtnUserDefaultTheme.Name = "radiobtnUserDefaultTheme";
            this.radiobtnUserDefaultTheme.Size = new System.Drawing.Size(14, 13);
            this.radiobtnUserDefaultTheme.TabIndex = 8;
            this.radiobtnUserDefaultTheme.TabStop = true;
            this.radiobtnUserDefaultTheme.UseVisualStyleBackColor = true;
            this.radiobtnUserDefaultTheme.CheckedChanged += new System.EventHandler(this._radiobtnUserDefaultTheme_CheckedChanged);
            // 
            // _btnDefaultTheme
            // 
            this._btnDefaultTheme.Location = new System.Drawing.Point(147, 17);
            this._btnDefaultTheme.Name = "_btnDefaultTheme";
            this._btnDefaultTheme.Size = new System.Drawing.Size(133, 21);
            this._btnDefaultTheme.TabIndex = 5;
            this._btnDefaultTheme.Text = "Set Office Default";
            this._btnDefaultTheme.UseVisualStyleBackColor = true;
            this._btnDefaultTheme.Click += new System.EventHandler(this._btnDefaultTheme_Click);
            // 
            // _cbxTheme
            // 
            this._cbxTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbxTheme.FormattingEnabled = true;
            this._cbxTheme.Location = new System.Drawing.Point(34, 17);
            this._cbxTheme.Name = "_cbxTheme";
            this._cbxTheme.Size = new System.Drawing.Size(113, 21);
            this._cbxTheme.TabIndex = 8;
            this._cbxTheme.SelectedIndexChanged += new System.EventHandler(this._cbxTheme_SelectedIndexChanged);
            // 
            // sectionPanelPreviewOption
            // 
            this.sectionPanelPreviewOption.Controls.Add(this._panelLoadingChart);
            this.sectionPanelPreviewOption.Controls.Add(this.axBlpCompCtrl1);
            this.sectionPanelPreviewOption.Location = new System.Drawing.Point(15, 159);
            this.sectionPanelPreviewOption.Name = "sectionPanelPreviewOption";
            this.sectionPanelPreviewOption.Section = "Preview";
            this.sectionPanelPreviewOption.Size = new System.Drawing.Size(491, 270);
            this.sectionPanelPreviewOption.TabIndex = 4;
            this.sectionPanelPreviewOption.Paint += new System.Windows.Forms.PaintEventHandler(this.sectionPanelPreviewOption_Paint);
            // 
            // _panelLoadingChart
            // 
            this._panelLoadingChart.BackColor = System.Drawing.Color.White;
            this._panelLoadingChart.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._panelLoadingChart.Controls.Add(this.label2);
            this._panelLoadingChart.Location = new System.Drawing.Point(99, 82);
            this._panelLoadingChart.Name = "_panelLoadingChart";
            this._panelLoadingChart.Size = new System.Drawing.Size(284, 115);
            this._panelLoadingChart.TabIndex = 9;
            this._panelLoadingChart.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(63, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(148, 26);
            this.label2.TabIndex = 0;
            this.label2.Text = "Loading Chart...";
            // 
            // axBlpCompCtrl1
            // 
            this.axBlpCompCtrl1.Enabled = true;
            this.axBlpCompCtrl1.Location = new System.Drawing.Point(3, 17);
            this.axBlpCompCtrl1.Name = "axBlpCompCtrl1";
            this.axBlpCompCtrl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axBlpCompCtrl1.OcxState")));
            this.axBlpCompCtrl1.Size = new System.Drawing.Size(469, 252);
            this.axBlpCompCtrl1.TabIndex = 1;
            // 
            // _originGroup
            // 
            this._originGroup.Controls.Add(this.rangePickerChartLocation);
            this._originGroup.Controls.Add(this.label1);
            this._originGroup.Location = new System.Drawing.Point(15, 21);
            this._originGroup.Name = "_originGroup";
            this._originGroup.Section = "Chart placement";
            this._originGroup.Size = new System.Drawing.Size(294, 69);
            this._originGroup.TabIndex = 1;
            // 
            // rangePickerChartLocation
            // 
            this.rangePickerChartLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rangePickerChartLocation.EditingControlDataGridView = null;
            this.rangePickerChartLocation.EditingControlFormattedValue = "";
            this.rangePickerChartLocation.EditingControlRowIndex = 0;
            this.rangePickerChartLocation.EditingControlValueChanged = false;
            this.rangePickerChartLocation.Listen = false;
            this.rangePickerChartLocation.Location = new System.Drawing.Point(20, 36);
            this.rangePickerChartLocation.Name = "rangePickerChartLocation";
            this.rangePickerChartLocation.Range = "";
            this.rangePickerChartLocation.Size = new System.Drawing.Size(256, 21);
            this.rangePickerChartLocation.TabIndex = 1;
            this.rangePickerChartLocation.Enter += new System.EventHandler(this.rangePickerChartLocation_Enter);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Chart origin";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // ChartWizardLayoutControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.sectionPanelSecurityOverride);
            this.Controls.Add(this._spExportOption);
            this.Controls.Add(this.sectionPanelFormulaOption);
            this.Controls.Add(this.sectionPanel1);
            this.Controls.Add(this._sectionPanelThemeOptions);
            this.Controls.Add(this.sectionPanelPreviewOption);
            this.Controls.Add(this._originGroup);
            this.Name = "ChartWizardLayoutControl";
            this.Size = new System.Drawing.Size(672, 432);
            this.sectionPanelSecurityOverride.ResumeLayout(false);
            this.sectionPanelSecurityOverride.PerformLayout();
            this._spExportOption.ResumeLayout(false);
            this._spExportOption.PerformLayout();
            this.sectionPanelFormulaOption.ResumeLayout(false);
            this.sectionPanelFormulaOption.PerformLayout();
            this.sectionPanel1.ResumeLayout(false);
            this.sectionPanel1.PerformLayout();
            this.ChartControlSizingSectionPanel.ResumeLayout(false);
            this.ChartControlSizingSectionPanel.PerformLayout();
            this._sectionPanelThemeOptions.ResumeLayout(false);
            this._sectionPanelThemeOptions.PerformLayout();
            this.sectionPanelPreviewOption.ResumeLayout(false);
            this._panelLoadingChart.ResumeLayout(false);
            this._panelLoadingChart.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axBlpCompCtrl1)).EndInit();
            this._originGroup.ResumeLayout(false);
            this._originGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
