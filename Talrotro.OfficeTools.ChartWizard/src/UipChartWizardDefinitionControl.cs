/*
 * Drives the chart-definition step. It binds a ChartWizardDefinitionControl to the controller's
 * MultiSecurityNoSpreadRatioChartsModel and keeps the wizard's Next button in line with that
 * model.
 */
using System;
using Talrotro.OfficeTools.Wizard;
using Microsoft.ApplicationBlocks.UIProcess;

namespace Talrotro.OfficeTools.ChartWizard
{
    class UipChartWizardDefinitionControl : IUipControl, IUI2Model
    {
        private ChartWizardController controller;
        private ChartWizardDefinitionControl control;

        public string Caption
        {
            get
            {
                return Properties.Resources.WizardCaptionDefinitionStep;
            }
        }

        public System.Windows.Forms.UserControl CreateControl()
        {
            control = new ChartWizardDefinitionControl();
            return control;
        }

        public void Activate(ControllerBase controller)
        {
            // A null controller marks the first activation, so binding and event wiring run once
            // and handlers are not added twice.
            bool contollerPropertySet = (this.controller == null);
            this.controller = (ChartWizardController)controller;
            if (contollerPropertySet)
            {
                control.InitializeController(this.controller);
                control.InitializeModel(this.controller.MultiSecurityNoSpreadRatioChartsModel);
                this.controller.modelChangedHandler += controller_modelChangedHandler;
                control.UpdateNavigation += control_UpdateNavigation;
            }
            control.ViewActivated();

            // Recomputed on every activation, so Next matches the current model each time the step
            // is shown.
            UpdateNavigation();
        }

        void control_UpdateNavigation(object sender, EventArgs e)
        {
            UpdateNavigation();
        }

        void controller_modelChangedHandler()
        {
            UpdateNavigation();
        }

        public void Deactivate()
        {
        }
        /// <summary>
        /// Next is enabled only when the chart name is non-empty, passes the control's
        /// ValidateChartName check, and the controller reports a valid start/end date range. For
        /// example, a valid name with an invalid range stores NextEnabled false. The value is
        /// stored per task id in the view manager.
        /// </summary>
        private void UpdateNavigation()
        {
            Guid key = controller.State.TaskId;
            var chartName = controller.MultiSecurityNoSpreadRatioChartsModel.ChartName;
            if (chartName == null || chartName.Length == 0 ||  !control.ValidateChartName(chartName))
            {
                controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", false);
            }
            else if (controller.StartEndDateTimeRangeValid)
            {
                controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", true);
            }
            else
            {
                controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", false);
            }
        }

        public void UI2Model()
        {
        }
    }
}
