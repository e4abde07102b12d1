/*
 * A user control for editing a start and end date-time, each split across a date picker and a time
 * picker. It reads and writes these values on the shared ChartWizardController. Every picker or
 * checkbox change goes through one routine. That routine raises UpdateNavigation, shows or clears
 * an error from the controller's range check, and enables the time pickers when the custom box is
 * checked. The "current" checkbox locks the end date to today. InitializeModel must run before any
 * change events, because the handlers use the controller and the error provider it stores.
 */
#region

using System;
using System.Globalization;
using System.Windows.Forms;

#endregion

namespace Talrotro.OfficeTools.ChartWizard
{
    public class DateTimeFrame : UserControl
    {
        private ErrorProvider _errorProvider;
        private bool _useSeconds;
        private System.ComponentModel.IContainer components;
        private Controls.SectionPanel _timeGroupBox;
        private DateTimePicker _startDateEditor;
        private DateTimePicker _endTimeEditor;
        private Label _fromLabel;
        private DateTimePicker _endDateEditor;
        private CheckBox _currentCheckEditor;
        private DateTimePicker _startTimeEditor;
        private Label _toLabel;
        private Label label1;
        private CheckBox checkBoxCustom;
        private Label _labelErrorProvider;

        public DateTimeFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The controller and error provider must be assigned before the checkbox is set. Turning
        /// it on fires CheckedChanged, and that handler reads both. When seconds are not used, the
        /// time pickers switch to the culture's short time pattern, so no seconds are shown.
        /// </summary>
        public void InitializeModel(ChartWizardController controller, ErrorProvider errorProvider, bool useSeconds)
        {
            Controller = controller;
            _errorProvider = errorProvider;
            _useSeconds = useSeconds;
            if (!useSeconds)
            {
                _startTimeEditor.Format = DateTimePickerFormat.Custom;
                _startTimeEditor.CustomFormat = DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
                _endTimeEditor.Format = DateTimePickerFormat.Custom;
                _endTimeEditor.CustomFormat = DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
            }
            _currentCheckEditor.Checked = true; //always be checked first

            // Loads the controller's values into the pickers. Each assignment that changes a value
            // raises ValueChanged, which runs the validation again.
            GetBusinessModel();
        }

        public bool CurrentCheckBoxEnabled
        {
            set { _currentCheckEditor.Enabled = value; }
            get { return _currentCheckEditor.Enabled; }
        }

        public bool ShowTime
        {
            get { return _endTimeEditor.Enabled; }
            // Turning the time pickers on is ignored while the custom checkbox is disabled.
            // Turning them off always applies. The controller is updated only once it is set.
            set
            {
                // we can not set show time to true unless the custom check box is enabled
                if (value && !checkBoxCustom.Enabled)
                    return;

                _startTimeEditor.Enabled = value;
                _endTimeEditor.Enabled = value;
                if (Controller != null)
                {
                    Controller.ShowTime = value;
                }
            }
        }

        public bool CustomCheckBoxEnabled
        {
            set { checkBoxCustom.Enabled = value; }
            get { return checkBoxCustom.Enabled; }
        }

        public bool UsingNowForEndDate
        {
            // When checked, the end becomes today's date with the time of day already stored in
            // the controller. For example, a stored end of 17:30:00 gives today at 17:30:00. This
            // needs the controller's EndDateTime to have a value, and it updates both the picker
            // and the controller.
            set
            {
                _currentCheckEditor.Checked = value;
                if (_currentCheckEditor.Checked)
                {
                    WizardController.EndDateTime = (_endTimeEditor.Value = new DateTime(
                                                                               DateTime.Now.Year,
                                                                               DateTime.Now.Month,
                                                                               DateTime.Now.Day,
                                                                               WizardController.EndDateTime.Value.Hour,
                                                                               WizardController.EndDateTime.Value.Minute,
                                                                               WizardController.EndDateTime.Value
                                                                                   .Second
                                                                                   ));
                }
            }
            get { return _currentCheckEditor.Checked; }
        }

        /// <summary>
        /// Both start pickers get the same DateTime. The date picker shows its date part and the
        /// time picker its time part. The end date is today while "current" is checked.
        /// </summary>
        public void GetBusinessModel()
        {
            _startDateEditor.Value = WizardController.StartDateTime.Value;
            _startTimeEditor.Value = WizardController.StartDateTime.Value;
            DateTime endDateTime = WizardController.EndDateTime.Value;
            _endDateEditor.Value = _currentCheckEditor.Checked ? DateTime.Now : endDateTime;
            _endTimeEditor.Value = endDateTime;
        }

        /// <summary>
        /// Writes back the start and end, each rebuilt from its date picker's day and its time
        /// picker's time.
        /// </summary>
        public void SetBusinessModel()
        {
            WizardController.StartDateTime = Start;
            WizardController.EndDateTime = End;
        }

        private ChartWizardController WizardController
        {
            get { return Controller; }
        }

        /// <summary>
        /// Null until InitializeModel runs. ShowTime checks for this, but the change handlers do
        /// not.
        /// </summary>
        private ChartWizardController Controller;

        private DateTime Start
        {
            // Takes the day from the date picker and the time from the time picker. Without
            // seconds, a picked 09:15:42 gives 09:15:00.
            get
            {
                return new DateTime(_startDateEditor.Value.Year,
                                    _startDateEditor.Value.Month,
                                    _startDateEditor.Value.Day,
                                    _startTimeEditor.Value.Hour,
                                    _startTimeEditor.Value.Minute,
                                    _useSeconds ? _startTimeEditor.Value.Second : 0
                           );
            }
        }

        /// <summary>
        /// Built in the same way as Start; the result always has a value even though the type is
        /// nullable.
        /// </summary>
        private DateTime? End
        {
            get
            {
                return new DateTime(_endDateEditor.Value.Year,
                                    _endDateEditor.Value.Month,
                                    _endDateEditor.Value.Day,
                                    _endTimeEditor.Value.Hour,
                                    _endTimeEditor.Value.Minute,
                                    _useSeconds ? _endTimeEditor.Value.Second : 0
                           );
            }
        }

        /// <summary>
        /// Setting the end date to now may raise the end date's ValueChanged, which runs the
        /// validation again.
        /// </summary>
        private void _currentCheckEditor_CheckedChanged(object sender, EventArgs e)
        {
            if (_currentCheckEditor.Checked)
            {
                _endDateEditor.Enabled = false;
                _endDateEditor.Value = DateTime.Now;
            }
            else
            {
                _endDateEditor.Enabled = true;
            }

            CallUpdateNavigation();
        }

        /// <summary>
        /// Listeners are told first, and then the controller's range check is read. An empty
        /// message clears the error icon on the label. The time pickers' enabled state is set again
        /// from the custom checkbox after each change.
        /// </summary>
        private void CallUpdateNavigation()
        {
            if ((UpdateNavigation != null))
            {
                UpdateNavigation(this, new EventArgs());
            }

            if (Controller.StartEndDateTimeRangeValid)
            {
                _errorProvider.SetError(_labelErrorProvider, "");
            }
            else
            {
                _errorProvider.SetError(_labelErrorProvider, "Invalid Date-Time");
            }

            ShowTime = checkBoxCustom.Checked;
        }

        private void _startDateEditor_ValueChanged(object sender, EventArgs e)
        {
            CallUpdateNavigation();
        }

        private void _startTimeEditor_ValueChanged(object sender, EventArgs e)
        {
            CallUpdateNavigation();
        }

        private void _endDateEditor_ValueChanged(object sender, EventArgs e)
        {
            CallUpdateNavigation();
        }

        private void _endTimeEditor_ValueChanged(object sender, EventArgs e)
        {
            CallUpdateNavigation();
        }

        private void checkBoxCustom_CheckedChanged(object sender, EventArgs e)
        {
            CallUpdateNavigation();
        }

        private void _timeGroupBox_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer's components only on an explicit dispose, then lets the base
            // class release the control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// This WizardComponent method is required for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateTimeFrame));
            this._timeGroupBox = new Talrotro.OfficeTools.Controls.SectionPanel();
            this._labelErrorProvider = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._startDateEditor = new System.Windows.Forms.DateTimePicker();
            this._toLabel = new System.Windows.Forms.Label();
            this._fromLabel = new System.Windows.Forms.Label();
            this.checkBoxCustom = new System.Windows.Forms.CheckBox();
            this._currentCheckEditor = new System.Windows.Forms.CheckBox();
            this._endDateEditor = new System.Windows.Forms.DateTimePicker();
            this._startTimeEditor = new System.Windows.Forms.DateTimePicker();
            this._endTimeEditor = new System.Windows.Forms.DateTimePicker();
            this._timeGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _timeGroupBox
            // 
            this._timeGroupBox.Controls.Add(this._labelErrorProvider);
            this._timeGroupBox.Controls.Add(this.label1);
            this._timeGroupBox.Controls.Add(this._startDateEditor);
            this._timeGroupBox.Controls.Add(this._toLabel);
            this._timeGroupBox.Controls.Add(this._fromLabel);
            this._timeGroupBox.Controls.Add(this.checkBoxCustom);
            this._timeGroupBox.Controls.Add(this._currentCheckEditor);
            this._timeGroupBox.Controls.Add(this._endDateEditor);
            this._timeGroupBox.Controls.Add(this._startTimeEditor);
            this._timeGroupBox.Controls.Add(this._endTimeEditor);
            resources.ApplyResources(this._timeGroupBox, "_timeGroupBox");
            this._timeGroupBox.Name = "_timeGroupBox";
            this._timeGroupBox.Paint += new System.Windows.Forms.PaintEventHandler(this._timeGroupBox_Paint);
            // 
            // _labelErrorProvider
            // 
            resources.ApplyResources(this._labelErrorProvider, "_labelErrorProvider");
            this._labelErrorProvider.Name = "_labelErrorProvider";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _startDateEditor
            // 
            this._startDateEditor.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._startDateEditor, "_startDateEditor");
            this._startDateEditor.Name = "_startDateEditor";
            this._startDateEditor.Value = new System.DateTime(2007, 2, 5, 0, 0, 0, 0);
            this._startDateEditor.ValueChanged += new System.EventHandler(this._startDateEditor_ValueChanged);
            // 
            // _toLabel
            // 
            resources.ApplyResources(this._toLabel, "_toLabel");
            this._toLabel.Name = "_toLabel";
            // 
            // _fromLabel
            // 
            resources.ApplyResources(this._fromLabel, "_fromLabel");
            this._fromLabel.Name = "_fromLabel";
            // 
            // checkBoxCustom
            // 
            resources.ApplyResources(this.checkBoxCustom, "checkBoxCustom");
            this.checkBoxCustom.Name = "checkBoxCustom";
            this.checkBoxCustom.CheckedChanged += new System.EventHandler(this.checkBoxCustom_CheckedChanged);
            // 
            // _currentCheckEditor
            // 
            resources.ApplyResources(this._currentCheckEditor, "_currentCheckEditor");
            this._currentCheckEditor.Name = "_currentCheckEditor";
            this._currentCheckEditor.CheckedChanged += new System.EventHandler(this._currentCheckEditor_CheckedChanged);
            // 
            // _endDateEditor
            // 
            this._endDateEditor.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._endDateEditor, "_endDateEditor");
            this._endDateEditor.Name = "_endDateEditor";
            this._endDateEditor.Value = new System.DateTime(2007, 2, 5, 0, 0, 0, 0);
            this._endDateEditor.ValueChanged += new System.EventHandler(this._endDateEditor_ValueChanged);
            // 
            // _startTimeEditor
            // 
            this._startTimeEditor.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this._startTimeEditor, "_startTimeEditor");
            this._startTimeEditor.Name = "_startTimeEditor";
            this._startTimeEditor.ShowUpDown = true;
            this._startTimeEditor.Value = new System.DateTime(2007, 2, 5, 0, 0, 0, 0);
            this._startTimeEditor.ValueChanged += new System.EventHandler(this._startTimeEditor_ValueChanged);
            // 
            // _endTimeEditor
            // 
            this._endTimeEditor.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this._endTimeEditor, "_endTimeEditor");
            this._endTimeEditor.Name = "_endTimeEditor";
            this._endTimeEditor.ShowUpDown = true;
            this._endTimeEditor.Value = new System.DateTime(2007, 2, 5, 0, 0, 0, 0);
            this._endTimeEditor.ValueChanged += new System.EventHandler(this._endTimeEditor_ValueChanged);
            // 
            // DateTimeFrame
            // 
            this.Controls.Add(this._timeGroupBox);
            this.Name = "DateTimeFrame";
            resources.ApplyResources(this, "$this");
            this._timeGroupBox.ResumeLayout(false);
            this._timeGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Raised on each date, time or checkbox change through CallUpdateNavigation, before the
        /// range check is shown.
        /// </summary>
        public event EventHandler UpdateNavigation;
    }
}
