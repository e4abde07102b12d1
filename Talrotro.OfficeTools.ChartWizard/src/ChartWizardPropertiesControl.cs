/*
 * A WinForms user control that hosts a PropertyGrid for editing the chart wizard controller's
 * single-security chart model. InitializeController must run first: it stores the controller,
 * reports the view as activated, subscribes to the controller's state changes and binds the grid
 * to the model. After each grid edit, ApplyRules adjusts the chart period or data style.
 * ApplyRules and ViewActivated both dereference the controller, so they need InitializeController
 * to have stored a non-null one.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.UIProcess;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.ChartWizard
{
    public class ChartWizardPropertiesControl : UserControl
    {
        private object modelLock = new Object();
        private IChartsModel _model = null;
        /// <summary>
        /// Assigned only while still null, so the first controller passed to InitializeController
        /// is kept for the control's lifetime.
        /// </summary>
        private ChartWizardController Controller = null;
        private IContainer components = null;
        private PropertyGrid propertyGrid1;
        private ChartWizardController WizardController
        {
            get
            {
                return Controller;
            }
        }
        public ChartWizardPropertiesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The viewName argument is not used; the view is reported to the controller under this
        /// control's Text. Each call adds one more subscription to both the state and grid events.
        /// </summary>
        public void InitializeController(ChartWizardController controller, String viewName)
        {
            if (Controller == null)
            {
                Controller = controller;
            }
            WizardActivated();
            WizardController.State.StateChanged += new Microsoft.ApplicationBlocks.UIProcess.State.StateChangedEventHandler(State_StateChanged);
            // The grid edits the model object itself, so a new value is already in the model when
            // PropertyValueChanged fires and ApplyRules reads it.
            propertyGrid1.SelectedObject = WizardController.SingleSecurityChartsModel;

            propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);

        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            ApplyRules();
        }

        /// <summary>
        /// Runs only on the single-security path. If the first field's mnemonic is not PX_LAST, any
        /// period ordered below OneYear in the enum is raised to OneYear. If the first field is
        /// PX_LAST and the period is CustomDateRange, the data style is forced to LINE.
        /// </summary>
        private void ApplyRules()
        {
            if(WizardController.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
            {
                if (((IField)WizardController.FieldList.GetValue(0)).Mnemonic != "PX_LAST")
                {
                    if( WizardController.SingleSecurityChartsModel.ChartPeriod < SingleSecurityChartsModel.Period.OneYear)
                    {
                        WizardController.SingleSecurityChartsModel.ChartPeriod = SingleSecurityChartsModel.Period.OneYear;
                    }
                }
                else if(WizardController.SingleSecurityChartsModel.ChartPeriod == SingleSecurityChartsModel.Period.CustomDateRange)
                {
                    WizardController.SingleSecurityChartsModel.ChartDataStyle = SingleSecurityChartsModel.DataStyle.LINE;
                }
            }
        }

        /// <summary>
        /// Storing the model enables GetBusinessModel and SetBusinessModel, which return at once
        /// while it is null.
        /// </summary>
        public void InitializeModel(IChartsModel model)
        {
            this._model = model;
            GetBusinessModel();
        }

        void WizardActivated()
        {
            GetBusinessModel();
            
            WizardController.ViewIsActivated(this.Text);
        }

        public void ViewActivated()
        {
            // Reads the current path from the controller's shared State under the
            // "ChartWizardPath" key and compares its Value string with each path name.
            String currentWizardPath = ((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value;
            if (currentWizardPath == "ChartWizardSingleSecurityPath")
            {
                #region SingleSecurityPath

                #endregion //SingleSecurityPath
            }
            else if (currentWizardPath == "ChartWizardMultipleSecurityPath")
            {
                #region MultipleSecurityPath

                #endregion //MultipleSecurityPath
            }
            else if (currentWizardPath == "ChartWizardTwoSecuritySpreadRatioPath")
            {
                #region TwoSecurityPath

                #endregion //TwoSecurityPath
            }
            else if (currentWizardPath == "ChartWizardSeasonalityPath")
            {
                #region SeasonalityPath

                #endregion //SeasonalityPath
            }
            else if (currentWizardPath == "ChartWizardTemplatesPath")
            {
                #region TemplatesPath

                #endregion //TemplatesPath
            }
            else if (currentWizardPath == "ChartWizardProperrtiesPath")
            {
                #region PropertiesPath

                #endregion //PropertiesPath
            }

        }

        private void State_StateChanged(object sender, StateChangedEventArgs e)
        {
            String key = e.Key;
        }

        /// <summary>
        /// Guarded by the same modelLock as SetBusinessModel, so the two never run inside the lock
        /// at once.
        /// </summary>
        private void GetBusinessModel()
        {
            if (_model == null)
            {
                return;
            }

            lock (modelLock)
            {
            }
        }

        private void SetBusinessModel()
        {
            if (_model == null)
            {
                return;
            }
            lock (modelLock)
            {
            }
        }

        /// <summary>
        /// Releases designer components only on an explicit dispose, then lets the base control
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyGrid1 = new PropertyGrid();
            this.SuspendLayout();
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Location = new System.Drawing.Point(72, 32);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(530, 360);
            this.propertyGrid1.TabIndex = 0;
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.propertyGrid1);
            this.Name = "ChartWizardPropertiesControl";
            this.Size = new System.Drawing.Size(672, 432);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
