/*
 * Runs one wizard page that edits a chart's name, period, data style, normalize flag and date
 * range, copying values between its controls and an IChartsModel. A host calls
 * InitializeController first, which stores the controller and sets a default one-year date range.
 * It then calls InitializeModel, which binds the date frame and pushes the page into the model.
 * ViewActivated later pulls the model back into the controls and picks the visible panels from the
 * path string in controller state. Control events write each change straight into the model, and
 * period changes also adjust the date frame's time options and which data styles are allowed,
 * while name edits are validated on every keystroke to drive the controller's Next state.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.UIProcess;
using Microsoft.ApplicationBlocks.UIProcess.State;
using NLog;
using WizardControls;
using Talrotro.Util.Api.DataTypes;
using Talrotro.OfficeTools.DataModel.Charts;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// This is the wizard page for chart name, period, date range and data style. Which panels show
    /// depends on the ChartWizardPath held in the controller state.
    /// </summary>
    public class ChartWizardDefinitionControl : UserControl
    {
        /// <summary>
        /// Monitor lock shared by GetBusinessModel and SetBusinessModel. The thread that holds a
        /// Monitor may enter it again, so control events raised while values are copied in, which
        /// write back to the model, do not block.
        /// </summary>
        private object modelLock = new object();
        /// <summary>
        /// Null until InitializeModel runs, and the event handlers and copy methods test for null
        /// so that control setup in the constructor leaves it alone. Several methods cast it to
        /// MultiSecurityNoSpreadRatioChartsModel or SingleSecurityChartsModel, so its runtime type
        /// must suit the path in use.
        /// </summary>
        private IChartsModel _model;
        /// <summary>
        /// Flag for the one-time start-date reset in CheckAndSetShowTime. It starts false, so the
        /// first period past SEMIANNUAL triggers the reset.
        /// </summary>
        private bool _intradayDefaultSet;
        /// <summary>
        /// Set once by InitializeController and read both directly and through WizardController.
        /// Any method that reaches it before that call dereferences null.
        /// </summary>
        private ChartWizardController Controller;
        private IContainer components;
        /// <summary>
        /// Chart names checked by CheckMapForDuplicateChartNameAndUpdateUI, where a non-null value
        /// under a name's key marks that name as taken.
        /// </summary>
        private System.Collections.Hashtable _mapCharts = new System.Collections.Hashtable();

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each row pairs the text shown in the period combo with its Period value. Row order is
        /// the order in the list.
        /// </summary>
        private static readonly object[,] PeriodicityTable = {
                                                                 {"Tick", MultiSecurityNoSpreadRatioChartsModel.Period.TICK},
                                                                 {"1 Minute", MultiSecurityNoSpreadRatioChartsModel.Period.ONE_MINUTE},
                                                                 {"3 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.THREE_MINUTE},
                                                                 {"5 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.FIVE_MINUTE},
                                                                 {"10 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.TEN_MINUTE},
                                                                 {"15 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.FIFTEEN_MINUTE},
                                                                 {"30 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.THIRTY_MINUTE},
                                                                 {"60 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.SIXTY_MINUTE},
                                                                 {"120 Minutes", MultiSecurityNoSpreadRatioChartsModel.Period.ONE_TWENTY_MINUTE},
                                                                 {"Daily", MultiSecurityNoSpreadRatioChartsModel.Period.DAILY},
                                                                 {"Weekly", MultiSecurityNoSpreadRatioChartsModel.Period.WEEKLY},
                                                                 {"Monthly", MultiSecurityNoSpreadRatioChartsModel.Period.MONTHLY},
                                                                 {"Quarterly", MultiSecurityNoSpreadRatioChartsModel.Period.QUARTERLY},
                                                                 {"Semi-Annual", MultiSecurityNoSpreadRatioChartsModel.Period.SEMIANNUAL},
                                                                 {"Yearly", MultiSecurityNoSpreadRatioChartsModel.Period.YEARLY}
                                                             };

        /// <summary>
        /// These characters, together with a leading '*' and an empty name, are the rules that
        /// ValidateChartName enforces.
        /// </summary>
        private readonly char[] InvalidChartNameCharacters = "<>[]\"".ToCharArray();
        /// <summary>
        /// Text shown by the error provider when ValidateChartName fails. It lists the same
        /// characters and rules, so changing one means changing the other.
        /// </summary>
        private string InvalidChartNameCharactersErrorMsg = "Chart name can't contain the following characters <, >, [, ], \", begin with * or be empty.";

        /// <summary>
        /// Delegate types whose signatures match SetError and UpdateChartNameTextBox, so those
        /// methods can be handed to Control.Invoke and rerun on the UI thread.
        /// </summary>
        private delegate void SetChartNameTextBoxCallback(string chartNameText);
        private delegate void SetErrorCallback(string errorMessage);

        /// <summary>
        /// Builds the controls and the period list, then sets UI defaults. No controller or model
        /// is attached yet, so the radio, combo and text handlers raised here all return early.
        /// </summary>
        public ChartWizardDefinitionControl()
        {
            // InitializeComponent must run first, because InitializeCombos and the lines below use
            // the controls it creates.
            InitializeComponent();

            InitializeCombos();

            // Bar is checked and then Line, so Line ends up selected in the radio group. _model is
            // still null here, so the CheckedChanged handlers leave the model alone.
            _radioButtonBar.Checked = true;
            _mapCharts.Clear();
            _radioButtonLine.Checked = true;
            _textBoxChartName.Text = "";
            _textBoxChartName.Focus();
            // Setting Text selects the item whose display text matches, so "Daily" must stay
            // spelled as in PeriodicityTable.
            _comboBoxPeriod.Text = "Daily";
            _intradayDefaultSet = false;
            // Overrides the ShowTime = true set in InitializeComponent, so the date frame starts
            // without times.
            _dateTimeFrame.ShowTime = false;

        }

        /// <summary>
        /// Same reference as Controller, and null until InitializeController runs.
        /// </summary>
        private ChartWizardController WizardController
        {
            get
            {
                return Controller;
            }
        }

        /// <summary>
        /// Fills the period combo from PeriodicityTable through data binding. The display text and
        /// the value are read from the ComboItem members named by DisplayMember and ValueMember.
        /// </summary>
        private void InitializeCombos()
        {
            var listPeriodicity = new System.Collections.ArrayList();

            // Length on a two-dimensional array counts every cell, so the 15 rows of 2 columns
            // give 30, and halving it yields 15 rows.
            for (int i = 0; i < PeriodicityTable.Length / 2; i++)
            {
                // Column 1 holds the Period value and column 0 the display text. Each is cast back
                // from object, so a row holding the wrong type throws InvalidCastException here.
                listPeriodicity.Add(
                    new ComboItem<MultiSecurityNoSpreadRatioChartsModel.Period>((MultiSecurityNoSpreadRatioChartsModel.Period)PeriodicityTable[i, 1], (string)PeriodicityTable[i, 0]));
            }

            // UpdateUI may later replace this list with a filtered copy, and that copy keeps the
            // member names set below.
            _comboBoxPeriod.DataSource = listPeriodicity;
            _comboBoxPeriod.DisplayMember = "DisplayProp";
            _comboBoxPeriod.ValueMember = "DataValueProp";
        }

        /// <summary>
        /// Must run before InitializeModel, whose date frame setup and SetBusinessModel use the
        /// controller. Each call subscribes State_StateChanged again and resets the default date
        /// range, even when the controller was already stored.
        /// </summary>
        public void InitializeController(ChartWizardController controller)
        {
            // The first controller passed in is kept, and later calls reuse it.
            if (Controller == null)
            {
                Controller = controller;
            }
            // Reports activation to the controller, passing this control's Text.
            WizardActivated();

            WizardController.State.StateChanged += State_StateChanged;

            // The end is fixed at 16:00 today, and StartDateTime below is derived from the same
            // clock reading pattern.
            WizardController.EndDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 16, 00, 0);
            // The default range runs from 9:30 one year back to 16:00 today. For example, if today
            // is 12 March 2024, the range is 12 March 2023 9:30 to 12 March 2024 16:00. On 29
            // February, AddYears(-1) lands on 28 February, so each part is taken from that one
            // shifted date.
            WizardController.StartDateTime = new DateTime(DateTime.Now.AddYears(-1).Year, DateTime.Now.AddYears(-1).Month, DateTime.Now.AddYears(-1).Day, 9, 30, 0);
        }

        /// <summary>
        /// Attaches the model and wires the date frame, and it needs InitializeController to have
        /// run first. Each call adds another UpdateNavigation handler on the date frame.
        /// </summary>
        public void InitializeModel(IChartsModel model)
        {
            _model = model;
            // The date frame is handed the same controller and error provider that this page uses.
            _dateTimeFrame.InitializeModel(Controller, _errorProvider, true);
            _dateTimeFrame.UpdateNavigation += _dateTimeFrame_UpdateNavigation;
            _dateTimeFrame.UsingNowForEndDate = true;

            // The date frame first pulls from the controller, and then the page pushes its own
            // values into the new model.
            _dateTimeFrame.GetBusinessModel();
            SetBusinessModel();
        }

        /// <summary>
        /// Runs whenever the date frame raises UpdateNavigation. Through CanNavigateFurther, it
        /// copies the whole page into the model.
        /// </summary>
        void _dateTimeFrame_UpdateNavigation(object sender, EventArgs e)
        {
            ConditionallyEnableFurtherNavigation();
        }

        private void ConditionallyEnableFurtherNavigation()
        {
            this.CanNavigateFurther();
        }

        /// <summary>
        /// ConditionallyEnableFurtherNavigation discards the result, so only the SetBusinessModel
        /// call has an effect there.
        /// </summary>
        bool CanNavigateFurther()
        {
            // This writes the current page into the model as a side effect and always allows
            // moving on.
            SetBusinessModel();
            return true;
        }

        /// <summary>
        /// Adjusts the period list and the data-style buttons for the current path. It runs after
        /// every period or style change and on ViewActivated, and paths other than single and
        /// multiple security leave the controls as they are.
        /// </summary>
        private void UpdateUI()
        {
            // Controller.ChartWizardPath is compared with the static path objects here, while
            // ViewActivated and SetBusinessModel switch on the Value string stored in controller
            // state.
            if ( (Controller.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath) )
            {
                // Element 0 of FieldList is taken as the chart's field. A Tick period forces the
                // Line style because Bar and Candle are disabled for it.
                if (((IField)Controller.FieldList.GetValue(0)).Mnemonic != "PX_LAST")
                {
                    // The combo is data bound, so Tick is taken out of a copy of its list, which
                    // is then bound in place of the old one.
                    var periods = new System.Collections.ArrayList((System.Collections.ICollection)_comboBoxPeriod.DataSource);
                    // Walks backward so that RemoveAt does not shift items not yet checked. For
                    // example, the full 15-item list loses Tick at index 0 and keeps 14.
                    for (int i = periods.Count - 1; i >= 0; i--)
                    {
                        if (((ComboItem<MultiSecurityNoSpreadRatioChartsModel.Period>)periods[i]).DataValue == MultiSecurityNoSpreadRatioChartsModel.Period.TICK)
                            periods.RemoveAt(i);
                    }
                    // A shorter copy means Tick was still listed. Once it is gone, later calls
                    // find equal counts and skip the rebind.
                    if (periods.Count < ((System.Collections.ICollection)_comboBoxPeriod.DataSource).Count)
                    {
                        // The copy holds the same item objects, so the earlier selection is found
                        // in it unless it was the Tick item.
                        object selected = _comboBoxPeriod.SelectedItem;
                        // Detaching the handler keeps the rebind and reselection from writing
                        // in-between periods into the model.
                        _comboBoxPeriod.SelectedValueChanged -= _comboBoxPeriod_SelectedValueChanged;
                        _comboBoxPeriod.DataSource = periods;
                        if (periods.Contains(selected))
                            _comboBoxPeriod.SelectedItem = selected;
                        _comboBoxPeriod.SelectedValueChanged += _comboBoxPeriod_SelectedValueChanged;
                        // When Tick had been selected, the combo's selection after rebinding is
                        // pushed into the model by this manual call, which also updates the date
                        // frame and the styles.
                        if (!periods.Contains(selected))
                            _comboBoxPeriod_SelectedValueChanged(this, EventArgs.Empty);
                    }
                }
                else if (((ComboItem<MultiSecurityNoSpreadRatioChartsModel.Period>)_comboBoxPeriod.SelectedItem).DataValue == MultiSecurityNoSpreadRatioChartsModel.Period.TICK)
                {
                    _radioButtonBar.Enabled = false;
                    _radioButtonCandle.Enabled = false;
                    // Checking Line raises its CheckedChanged, which reaches UpdateUI again
                    // through UpdateModelChartDataStyle. That second pass changes nothing, because
                    // Line is already checked.
                    _radioButtonLine.Checked = true;
                }
                else
                {
                    _radioButtonBar.Enabled = true;
                    _radioButtonCandle.Enabled = true;
                }
            }

            // The multiple-security path enables all three styles again, clearing any Tick
            // restriction set on the single path.
            if (Controller.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
            {
                _radioButtonBar.Enabled = true;
                _radioButtonCandle.Enabled = true;
                _radioButtonLine.Enabled = true;
            }
        }

        private void WizardActivated()
        {
            WizardController.ViewIsActivated(Text);
        }

        /// <summary>
        /// This mirrors the checkbox, which the designer leaves checked, disabled and hidden.
        /// </summary>
        public bool SaveChartToG
        {
            get
            {
                return _checkBoxSaveChartToG.Checked;
            }
        }

        /// <summary>
        /// The model is loaded into the controls before UpdateUI runs, so the enabled states
        /// reflect the stored period.
        /// </summary>
        public void ViewActivated()
        {
            GetBusinessModel();
            UpdateUI();

            // Each path string selects which option panels are visible. An unknown path leaves
            // visibility as it was.
            switch (((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value)
            {
                case "ChartWizardSingleSecurityPath":
                    // _panelDataStyle and _panelSpreadRatio are hidden in all four cases, so the
                    // Bar, Candle and Line buttons are not shown once a known path is active.
                    _panelDataStyle.Visible = false;
                    _panelNormalize.Visible = false;
                    _panelSpreadRatio.Visible = false;
                    _groupAdditionalFeatures.Visible = false;
                    _panelSeasonality.Visible = false;
                    break;

                case "ChartWizardMultipleSecurityPath":
                    _panelDataStyle.Visible = false;
                    _panelNormalize.Visible = false;
                    _panelSpreadRatio.Visible = false;
                    _groupAdditionalFeatures.Visible = false;
                    _panelSeasonality.Visible = false;
                    break;

                case "ChartWizardTwoSecuritySpreadRatioPath":
                    _panelDataStyle.Visible = false;
                    _panelNormalize.Visible = true;
                    _panelSpreadRatio.Visible = false;
                    _groupAdditionalFeatures.Visible = true;
                    _panelSeasonality.Visible = false;
                    break;

                case "ChartWizardSeasonalityPath":
                    _panelDataStyle.Visible = false;
                    _panelNormalize.Visible = false;
                    _panelSpreadRatio.Visible = false;
                    _groupAdditionalFeatures.Visible = false;
                    _panelSeasonality.Visible = true;
                    break;

            }
        }

        void State_StateChanged(object sender, StateChangedEventArgs e)
        {
            string key = e.Key;
        }

        /// <summary>
        /// Copies model values into the controls. Setting the combo selection and the radio buttons
        /// raises their handlers, which write the same values back into the model while the lock is
        /// held.
        /// </summary>
        private void GetBusinessModel()
        {
            if (_model == null)
                return;

            // The same lock guards both copying the model into the controls and copying the
            // controls into the model.
            lock (modelLock)
            {
                // Setting Text raises TextChanged, so the loaded name is validated and Next is
                // enabled or disabled at once.
                _textBoxChartName.Text = _model.ChartName;

                _dateTimeFrame.GetBusinessModel();

                // Only the multiple-security path reads the period, style and normalize values
                // back from the model.
                if (Controller.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
                {
                    // First throws InvalidOperationException when no listed item carries the
                    // model's period.
                    _comboBoxPeriod.SelectedItem = _comboBoxPeriod.Items.Cast<ComboItem<MultiSecurityNoSpreadRatioChartsModel.Period>>()
                        .First(item => item.DataValue == ((MultiSecurityNoSpreadRatioChartsModel) _model).ChartPeriod);

                    // A style outside the three cases leaves the radio buttons as they were.
                    switch (((MultiSecurityNoSpreadRatioChartsModel) _model).ChartDataStyle)
                    {
                        case MultiSecurityNoSpreadRatioChartsModel.DataStyle.BAR:
                            _radioButtonBar.Checked = true;
                            break;
                        case MultiSecurityNoSpreadRatioChartsModel.DataStyle.CANDLE:
                            _radioButtonCandle.Checked = true;
                            break;
                        case MultiSecurityNoSpreadRatioChartsModel.DataStyle.LINE:
                            _radioButtonLine.Checked = true;
                            break;
                    }
                    _checkBoxNormalize.Checked = ((MultiSecurityNoSpreadRatioChartsModel)_model).Normalize;
                }
            }
        }

        /// <summary>
        /// Derives ChartDataStyle from all three buttons rather than from whichever one raised the
        /// event, then refreshes the enabled states through UpdateUI. If none is checked, the model
        /// keeps its old style.
        /// </summary>
        private void UpdateModelChartDataStyle()
        {
            if (_model == null)
                return;
            // The checks run in Bar, Candle, Line order, so if more than one is checked, the last
            // match wins.
            if (_radioButtonBar.Checked)
                ((MultiSecurityNoSpreadRatioChartsModel) _model).ChartDataStyle =
                    MultiSecurityNoSpreadRatioChartsModel.DataStyle.BAR;
            if (_radioButtonCandle.Checked)
                ((MultiSecurityNoSpreadRatioChartsModel) _model).ChartDataStyle =
                    MultiSecurityNoSpreadRatioChartsModel.DataStyle.CANDLE;
            if (_radioButtonLine.Checked)
                ((MultiSecurityNoSpreadRatioChartsModel) _model).ChartDataStyle =
                    MultiSecurityNoSpreadRatioChartsModel.DataStyle.LINE;

            UpdateUI();
        }

        /// <summary>
        /// Copies the controls into the model. It runs from InitializeModel and after every
        /// navigation update from the date frame.
        /// </summary>
        private void SetBusinessModel()
        {
            if (_model == null)
                return;
            
            lock (modelLock)
            {
                _model.ChartName = _textBoxChartName.Text;
                // The designer leaves this checkbox checked, so PersistToG is true unless code
                // unchecks it.
                _model.PersistToG = _checkBoxSaveChartToG.Checked;

                _dateTimeFrame.SetBusinessModel();
                // This runs after the date frame has saved, because it reads ChartPeriod and may
                // move the start date.
                CheckAndSetShowTime();

                // The two-security and seasonality paths store only the name, the save flag and
                // the dates.
                switch (((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value)
                {
                    case "ChartWizardSingleSecurityPath":
                        
                        ((SingleSecurityChartsModel)this._model).ChartPeriod = ((ComboItem<SingleSecurityChartsModel.Period>)_comboBoxPeriod.SelectedItem).DataValue;
                        // UpdateModelChartDataStyle also calls UpdateUI, so the button states
                        // follow the stored period.
                        UpdateModelChartDataStyle();
                        ((SingleSecurityChartsModel)this._model).Normalize = _checkBoxNormalize.Checked;
                        break;

                    case "ChartWizardMultipleSecurityPath":
                        
                        ((MultiSecurityNoSpreadRatioChartsModel)this._model).ChartPeriod = ((ComboItem<MultiSecurityNoSpreadRatioChartsModel.Period>)_comboBoxPeriod.SelectedItem).DataValue;
                        UpdateModelChartDataStyle();
                        ((MultiSecurityNoSpreadRatioChartsModel)this._model).Normalize = _checkBoxNormalize.Checked;
                        break;

                    case "ChartWizardTwoSecuritySpreadRatioPath":
                        break;

                    case "ChartWizardSeasonalityPath":
                        break;
                }
            }
        }

        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has run the delegate, so the error
        /// is in place before SetError returns.
        /// </summary>
        private void SetError(string errorMessage)
        {
            // Both helpers below re-enter themselves through Invoke when called off the UI thread,
            // so the controls are only touched on the thread that owns them.
            if (_textBoxChartName.InvokeRequired)
            {
                SetErrorCallback d = new SetErrorCallback(SetError);
                this.Invoke(d, new object[] { errorMessage });
            }
            else
            {
                _errorProvider.SetError(_textBoxChartName, errorMessage);
                // UpdateNavigation is raised directly, so a handler must be attached before this
                // runs.
                UpdateNavigation(this, new EventArgs());
            }
        }

        /// <summary>
        /// Setting Text raises TextChanged, which validates the name and, when a model is attached,
        /// writes the name into it.
        /// </summary>
        private void UpdateChartNameTextBox(string chartNameText)
        {
            if (_textBoxChartName.InvokeRequired)
            {
                SetChartNameTextBoxCallback d = new SetChartNameTextBoxCallback(UpdateChartNameTextBox);
                this.Invoke(d, new object[] { chartNameText });
            }
            else
            {
                _textBoxChartName.Text = chartNameText;
                _textBoxChartName.Enabled = true;
            }
        }

        private void TestForDuplicateChartName()
        {
            // The duplicate check sets both the error text and IsValidChartName, then raises
            // UpdateNavigation.
            CheckMapForDuplicateChartNameAndUpdateUI();
        }

        private void CheckMapForDuplicateChartNameAndUpdateUI()
        {
            // A Hashtable indexer returns null for a missing key, so null means the name is not
            // yet taken. The map is cleared in the constructor and never filled here.
            if (_mapCharts[_textBoxChartName.Text] != null)
            {
                // SetError also raises UpdateNavigation, and the check raises it again at its end.
                SetError("Chart name already exists in G<GO>.");
                Controller.IsValidChartName = false;
            }
            else
            {
                // An empty string clears the error icon beside the name box. While the map is
                // empty, every name lands here: for example, "Gold" gives no error and sets
                // IsValidChartName to true.
                SetError("");
                Controller.IsValidChartName = true;
            }

            // SetError has already raised UpdateNavigation once, so each check notifies listeners
            // twice.
            UpdateNavigation(this, new EventArgs());
        }

        /// <summary>
        /// Sets the date frame's time options from the model's ChartPeriod. The model must cast to
        /// MultiSecurityNoSpreadRatioChartsModel whatever the path.
        /// </summary>
        private void CheckAndSetShowTime()
        {
            // This relies on the declared order of the Period enum: only values declared after
            // SEMIANNUAL enable the custom time option. Reordering the enum changes which periods
            // count here.
            if (((MultiSecurityNoSpreadRatioChartsModel)_model).ChartPeriod > MultiSecurityNoSpreadRatioChartsModel.Period.SEMIANNUAL)
            {
                // Example: with the default end of 16:00 on 12 March 2024, entering this range
                // moves the start from 9:30 on 12 March 2023 to 16:00 on 11 March 2024.
                _dateTimeFrame.CustomCheckBoxEnabled = true;
                // The one-day default start is applied once per stay in that period range. Leaving
                // the range clears the flag, so any start the user picks is not overwritten until
                // the period crosses back.
                if (_intradayDefaultSet == false)
                {
                    // make start date as (end - 1 day)
                    WizardController.StartDateTime = WizardController.EndDateTime.Value.AddDays(-1);
                    _intradayDefaultSet = true;
                    // This reloads the date frame so it shows the start just moved on the
                    // controller.
                    _dateTimeFrame.GetBusinessModel();
                }
            }
            else
            {
                // set show time false
                _dateTimeFrame.ShowTime = false;
                // Leaving the range hides times and disables the custom option, but the start date
                // stays where it was.
                _dateTimeFrame.CustomCheckBoxEnabled = false;
                _intradayDefaultSet = false;
            }
        }

        /// <summary>
        /// Writes the chosen period straight into the model. UpdateUI detaches this handler while
        /// it rebinds the list.
        /// </summary>
        private void _comboBoxPeriod_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_model != null)
            {
                ((MultiSecurityNoSpreadRatioChartsModel)_model).ChartPeriod = ((ComboItem<MultiSecurityNoSpreadRatioChartsModel.Period>)_comboBoxPeriod.SelectedItem).DataValue;
                // The period is written to the model before CheckAndSetShowTime, since that method
                // reads it from the model.
                CheckAndSetShowTime();
                UpdateUI();
            }
        }

        /// <summary>
        /// Runs on every edit. The designer's MaxLength of 23 bounds what can be typed.
        /// </summary>
        private void _textBoxChartName_TextChanged(object sender, EventArgs e)
        {
            if (this._model != null)
            {
                // The model receives every keystroke, valid or not. Only NextEnabled stops an
                // invalid name from moving the wizard on.
                _model.ChartName = _textBoxChartName.Text;

                // label4 is shown only for a valid name, and the error text and the Next state
                // change together with it.
                if ( ValidateChartName(_textBoxChartName.Text) == true )
                {
                    // Example: "Gold 5Y" clears the error, shows label4 and enables Next, while
                    // "*Gold" or "A<B" hides label4, shows the message and disables Next.
                    _errorProvider.SetError(
                        _textBoxChartName,
                        string.Empty);

                    label4.Show();
                    Controller.NextEnabled = true;
                }
                else 
                {
                    label4.Hide();
                    _errorProvider.SetError(
                        _textBoxChartName,
                        InvalidChartNameCharactersErrorMsg
                        );
                    Controller.NextEnabled = false;
                }

            }
        }

        /// <summary>
        /// Returns false for an empty name, a leading '*' or any character in
        /// InvalidChartNameCharacters. A '*' after the first character is allowed, so "Gold*"
        /// passes, and a null argument throws NullReferenceException at Length.
        /// </summary>
        public bool ValidateChartName(string chartName)
        {
            // checks for empty string
            if (chartName.Length == 0)
            {
                return false;
            }

            // can't begin with *
           if (chartName[0] == '*')
            {
                return false;
            }

            // can't contain 
               // < 
               // > 
               // [
               // ]
               // "
            if (chartName.IndexOfAny(InvalidChartNameCharacters) >= 0)
            {
                // IndexOfAny returns -1 when none of the characters is present.
                return false;
            }

            return true;
        }

        /// <summary>
        /// The handler is attached after the designer sets Checked, so that first value does not
        /// raise it. With the box disabled and hidden, only code that sets Checked can raise it,
        /// and the controller is told through OnModelChanged once the model is written.
        /// </summary>
        private void _checkBoxSaveChartToG_CheckedChanged(object sender, EventArgs e)
        {
            _model.PersistToG = _textBoxChartName.Enabled;
            WizardController.OnModelChanged();
        }

        /// <summary>
        /// The three radio handlers share one body. Switching buttons raises CheckedChanged on both
        /// the old and the new button, and each run recomputes the style from all three.
        /// </summary>
        private void _radioButtonBar_CheckedChanged(object sender, EventArgs e)
        {
            if (_model != null)
                UpdateModelChartDataStyle();
        }

        private void _radioButtonCandle_CheckedChanged(object sender, EventArgs e)
        {
            if (_model != null)
                UpdateModelChartDataStyle();
        }

        private void _radioButtonLine_CheckedChanged(object sender, EventArgs e)
        {
            if (_model != null)
                UpdateModelChartDataStyle();
        }

        /// <summary>
        /// Controls created by the designer. ViewActivated sets the visibility of the option panels
        /// among them.
        /// </summary>
        private Label label1;
        private TextBox _textBoxChartName;
        private ComboBox _comboBoxPeriod;
        private Label label2;
        private Panel _panelNormalize;
        private Label label5;
        private ComboBox _comboBoxSpreadRatio;
        private Panel _panelSpreadRatio;
        private GroupBox _groupAdditionalFeatures;
        private TextBox _textBoxPeriod;
        private Label label6;
        private CheckBox _checkBoxPercentChange;
        private CheckBox _checkBoxShowStudy;
        private Panel _panelDataStyle;
        private CheckBox _checkBoxNormalize;
        private RadioButton _radioButtonLine;
        private RadioButton _radioButtonCandle;
        private RadioButton _radioButtonBar;
        private Label label3;
        private CheckBox _checkBoxSaveChartToG;
        private ComboBox comboBox1;
        private Label label7;
        private Controls.SectionPanel sectionPanel1;
        private DateTimeFrame _dateTimeFrame;
        private ErrorProvider _errorProvider;
        private Panel _panelSeasonality;
        private Label label4;


        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes the designer container, which holds _errorProvider, then lets the base class
        /// dispose the child controls.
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
        /// Creates and lays out the controls. _panelSeasonality and _panelSpreadRatio are children
        /// of _panelNormalize, so they show only while that panel is visible, and the save checkbox
        /// starts checked, disabled and hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this._textBoxChartName = new System.Windows.Forms.TextBox();
            this._comboBoxPeriod = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._panelNormalize = new System.Windows.Forms.Panel();
            this._checkBoxNormalize = new System.Windows.Forms.CheckBox();
            this._panelSpreadRatio = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this._comboBoxSpreadRatio = new System.Windows.Forms.ComboBox();
            this._groupAdditionalFeatures = new System.Windows.Forms.GroupBox();
            this._textBoxPeriod = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this._checkBoxPercentChange = new System.Windows.Forms.CheckBox();
            this._checkBoxShowStudy = new System.Windows.Forms.CheckBox();
            this._panelDataStyle = new System.Windows.Forms.Panel();
            this._radioButtonLine = new System.Windows.Forms.RadioButton();
            this._radioButtonCandle = new System.Windows.Forms.RadioButton();
            this._radioButtonBar = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this._checkBoxSaveChartToG = new System.Windows.Forms.CheckBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this._panelSeasonality = new System.Windows.Forms.Panel();
            this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.sectionPanel1 = new Talrotro.OfficeTools.Controls.SectionPanel();
            this.label4 = new System.Windows.Forms.Label();
            this._dateTimeFrame = new DateTimeFrame();
            this._panelNormalize.SuspendLayout();
            this._panelSpreadRatio.SuspendLayout();
            this._groupAdditionalFeatures.SuspendLayout();
            this._panelDataStyle.SuspendLayout();
            this._panelSeasonality.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.sectionPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(34, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name your chart";
            // 
            // _textBoxChartName
            // 
            this._textBoxChartName.Location = new System.Drawing.Point(153, 20);
            this._textBoxChartName.MaxLength = 23;
            this._textBoxChartName.Name = "_textBoxChartName";
            this._textBoxChartName.Size = new System.Drawing.Size(253, 20);
            this._textBoxChartName.TabIndex = 1;
            this._textBoxChartName.TextChanged += new System.EventHandler(this._textBoxChartName_TextChanged);
            // 
            // _comboBoxPeriod
            // 
            this._comboBoxPeriod.FormattingEnabled = true;
            this._comboBoxPeriod.Location = new System.Drawing.Point(153, 59);
            this._comboBoxPeriod.Name = "_comboBoxPeriod";
            this._comboBoxPeriod.Size = new System.Drawing.Size(121, 21);
            this._comboBoxPeriod.TabIndex = 3;
            this._comboBoxPeriod.SelectedValueChanged += new System.EventHandler(this._comboBoxPeriod_SelectedValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(34, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Period";
            // 
            // _panelNormalize
            // 
            this._panelNormalize.Controls.Add(this._checkBoxNormalize);
            this._panelNormalize.Controls.Add(this._panelSeasonality);
            this._panelNormalize.Controls.Add(this._panelSpreadRatio);
            this._panelNormalize.Location = new System.Drawing.Point(60, 212);
            this._panelNormalize.Name = "_panelNormalize";
            this._panelNormalize.Size = new System.Drawing.Size(542, 33);
            this._panelNormalize.TabIndex = 16;
            this._panelNormalize.Visible = false;
            // 
            // _checkBoxNormalize
            // 
            this._checkBoxNormalize.AutoSize = true;
            this._checkBoxNormalize.Location = new System.Drawing.Point(10, 9);
            this._checkBoxNormalize.Name = "_checkBoxNormalize";
            this._checkBoxNormalize.Size = new System.Drawing.Size(72, 17);
            this._checkBoxNormalize.TabIndex = 0;
            this._checkBoxNormalize.Text = "Normalize";
            this._checkBoxNormalize.UseVisualStyleBackColor = true;
            // 
            // _panelSpreadRatio
            // 
            this._panelSpreadRatio.Controls.Add(this.label5);
            this._panelSpreadRatio.Controls.Add(this._comboBoxSpreadRatio);
            this._panelSpreadRatio.Location = new System.Drawing.Point(170, 0);
            this._panelSpreadRatio.Name = "_panelSpreadRatio";
            this._panelSpreadRatio.Size = new System.Drawing.Size(209, 33);
            this._panelSpreadRatio.TabIndex = 16;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 11);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Spread / Ratio";
            // 
            // _comboBoxSpreadRatio
            // 
            this._comboBoxSpreadRatio.FormattingEnabled = true;
            this._comboBoxSpreadRatio.Location = new System.Drawing.Point(85, 5);
            this._comboBoxSpreadRatio.Name = "_comboBoxSpreadRatio";
            this._comboBoxSpreadRatio.Size = new System.Drawing.Size(121, 21);
            this._comboBoxSpreadRatio.TabIndex = 1;
            // 
            // _groupAdditionalFeatures
            // 
            this._groupAdditionalFeatures.Controls.Add(this._textBoxPeriod);
            this._groupAdditionalFeatures.Controls.Add(this.label6);
            this._groupAdditionalFeatures.Controls.Add(this._checkBoxPercentChange);
            this._groupAdditionalFeatures.Controls.Add(this._checkBoxShowStudy);
            this._groupAdditionalFeatures.Location = new System.Drawing.Point(60, 263);
            this._groupAdditionalFeatures.Name = "_groupAdditionalFeatures";
            this._groupAdditionalFeatures.Size = new System.Drawing.Size(542, 125);
            this._groupAdditionalFeatures.TabIndex = 17;
            this._groupAdditionalFeatures.TabStop = false;
            this._groupAdditionalFeatures.Text = "Additional Features";
            this._groupAdditionalFeatures.Visible = false;
            // 
            // _textBoxPeriod
            // 
            this._textBoxPeriod.Location = new System.Drawing.Point(130, 74);
            this._textBoxPeriod.Name = "_textBoxPeriod";
            this._textBoxPeriod.Size = new System.Drawing.Size(48, 20);
            this._textBoxPeriod.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(64, 77);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(37, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Period";
            // 
            // _checkBoxPercentChange
            // 
            this._checkBoxPercentChange.AutoSize = true;
            this._checkBoxPercentChange.Location = new System.Drawing.Point(282, 77);
            this._checkBoxPercentChange.Name = "_checkBoxPercentChange";
            this._checkBoxPercentChange.Size = new System.Drawing.Size(74, 17);
            this._checkBoxPercentChange.TabIndex = 1;
            this._checkBoxPercentChange.Text = "% Change";
            this._checkBoxPercentChange.UseVisualStyleBackColor = true;
            // 
            // _checkBoxShowStudy
            // 
            this._checkBoxShowStudy.AutoSize = true;
            this._checkBoxShowStudy.Location = new System.Drawing.Point(67, 39);
            this._checkBoxShowStudy.Name = "_checkBoxShowStudy";
            this._checkBoxShowStudy.Size = new System.Drawing.Size(136, 17);
            this._checkBoxShowStudy.TabIndex = 0;
            this._checkBoxShowStudy.Text = "Show Correlation Study";
            this._checkBoxShowStudy.UseVisualStyleBackColor = true;
            // 
            // _panelDataStyle
            // 
            this._panelDataStyle.Controls.Add(this._radioButtonLine);
            this._panelDataStyle.Controls.Add(this._radioButtonCandle);
            this._panelDataStyle.Controls.Add(this._radioButtonBar);
            this._panelDataStyle.Controls.Add(this.label3);
            this._panelDataStyle.Location = new System.Drawing.Point(60, 205);
            this._panelDataStyle.Name = "_panelDataStyle";
            this._panelDataStyle.Size = new System.Drawing.Size(542, 33);
            this._panelDataStyle.TabIndex = 15;
            // 
            // _radioButtonLine
            // 
            this._radioButtonLine.AutoSize = true;
            this._radioButtonLine.Location = new System.Drawing.Point(376, 9);
            this._radioButtonLine.Name = "_radioButtonLine";
            this._radioButtonLine.Size = new System.Drawing.Size(45, 17);
            this._radioButtonLine.TabIndex = 3;
            this._radioButtonLine.TabStop = true;
            this._radioButtonLine.Text = "Line";
            this._radioButtonLine.UseVisualStyleBackColor = true;
            this._radioButtonLine.CheckedChanged += new System.EventHandler(this._radioButtonLine_CheckedChanged);
            // 
            // _radioButtonCandle
            // 
            this._radioButtonCandle.AutoSize = true;
            this._radioButtonCandle.Location = new System.Drawing.Point(250, 9);
            this._radioButtonCandle.Name = "_radioButtonCandle";
            this._radioButtonCandle.Size = new System.Drawing.Size(58, 17);
            this._radioButtonCandle.TabIndex = 2;
            this._radioButtonCandle.TabStop = true;
            this._radioButtonCandle.Text = "Candle";
            this._radioButtonCandle.UseVisualStyleBackColor = true;
            this._radioButtonCandle.CheckedChanged += new System.EventHandler(this._radioButtonCandle_CheckedChanged);
            // 
            // _radioButtonBar
            // 
            this._radioButtonBar.AutoSize = true;
            this._radioButtonBar.Location = new System.Drawing.Point(126, 9);
            this._radioButtonBar.Name = "_radioButtonBar";
            this._radioButtonBar.Size = new System.Drawing.Size(41, 17);
            this._radioButtonBar.TabIndex = 1;
            this._radioButtonBar.TabStop = true;
            this._radioButtonBar.Text = "Bar";
            this._radioButtonBar.UseVisualStyleBackColor = true;
            this._radioButtonBar.CheckedChanged += new System.EventHandler(this._radioButtonBar_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Data Style";
            // 
            // _checkBoxSaveChartToG
            // 
            this._checkBoxSaveChartToG.AutoSize = true;
            this._checkBoxSaveChartToG.Checked = true;
            this._checkBoxSaveChartToG.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkBoxSaveChartToG.Enabled = false;
            this._checkBoxSaveChartToG.Location = new System.Drawing.Point(423, 49);
            this._checkBoxSaveChartToG.Name = "_checkBoxSaveChartToG";
            this._checkBoxSaveChartToG.Size = new System.Drawing.Size(106, 17);
            this._checkBoxSaveChartToG.TabIndex = 2;
            this._checkBoxSaveChartToG.Text = "Save Chart To G";
            this._checkBoxSaveChartToG.UseVisualStyleBackColor = true;
            this._checkBoxSaveChartToG.Visible = false;
            this._checkBoxSaveChartToG.CheckedChanged += new System.EventHandler(this._checkBoxSaveChartToG_CheckedChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.comboBox1.Location = new System.Drawing.Point(126, 5);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(42, 21);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.Text = "1";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(7, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Number Of Years";
            // 
            // _panelSeasonality
            // 
            this._panelSeasonality.Controls.Add(this.label7);
            this._panelSeasonality.Controls.Add(this.comboBox1);
            this._panelSeasonality.Location = new System.Drawing.Point(0, 27);
            this._panelSeasonality.Name = "_panelSeasonality";
            this._panelSeasonality.Size = new System.Drawing.Size(542, 33);
            this._panelSeasonality.TabIndex = 20;
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // sectionPanel1
            // 
            this.sectionPanel1.Controls.Add(this.label1);
            this.sectionPanel1.Controls.Add(this.label4);
            this.sectionPanel1.Controls.Add(this.label2);
            this.sectionPanel1.Controls.Add(this._textBoxChartName);
            this.sectionPanel1.Controls.Add(this._comboBoxPeriod);
            this.sectionPanel1.Controls.Add(this._checkBoxSaveChartToG);
            this.sectionPanel1.Location = new System.Drawing.Point(13, 11);
            this.sectionPanel1.Name = "sectionPanel1";
            this.sectionPanel1.Section = "Chart Definitions";
            this.sectionPanel1.Size = new System.Drawing.Size(656, 113);
            this.sectionPanel1.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(420, 23);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(193, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "The new chart will be saved in G<GO>.";
            // 
            // _dateTimeFrame
            // 
            this._dateTimeFrame.CurrentCheckBoxEnabled = true;
            this._dateTimeFrame.Location = new System.Drawing.Point(13, 131);
            this._dateTimeFrame.Name = "_dateTimeFrame";
            this._dateTimeFrame.ShowTime = true;
            this._dateTimeFrame.Size = new System.Drawing.Size(656, 75);
            this._dateTimeFrame.TabIndex = 1;
            this._dateTimeFrame.UsingNowForEndDate = false;
            // 
            // ChartWizardDefinitionControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._dateTimeFrame);
            this.Controls.Add(this._groupAdditionalFeatures);
            this.Controls.Add(this._panelNormalize);
            this.Controls.Add(this._panelDataStyle);
            this.Controls.Add(this.sectionPanel1);
            this.Name = "ChartWizardDefinitionControl";
            this.Size = new System.Drawing.Size(672, 432);
            this._panelNormalize.ResumeLayout(false);
            this._panelNormalize.PerformLayout();
            this._panelSpreadRatio.ResumeLayout(false);
            this._panelSpreadRatio.PerformLayout();
            this._groupAdditionalFeatures.ResumeLayout(false);
            this._groupAdditionalFeatures.PerformLayout();
            this._panelDataStyle.ResumeLayout(false);
            this._panelDataStyle.PerformLayout();
            this._panelSeasonality.ResumeLayout(false);
            this._panelSeasonality.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.sectionPanel1.ResumeLayout(false);
            this.sectionPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Public Events ********************************
        /// <summary>
        /// Raised by SetError and by the duplicate-name check whenever the name's error state is
        /// set.
        /// </summary>
        public event EventHandler UpdateNavigation;
        #endregion

    }
}
