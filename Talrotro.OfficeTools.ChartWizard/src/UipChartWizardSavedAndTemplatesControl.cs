/*
 * Drives the saved-charts and templates step. It binds a ChartWizardSavedAndTemplatesControl to
 * the controller's SavedChartsModel and enables Next and Finish according to the selected saved
 * chart.
 */
using System;
using Talrotro.OfficeTools.Wizard;
using Microsoft.ApplicationBlocks.UIProcess;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.ChartWizard
{
    class UipChartWizardSavedAndTemplatesControl : IUipControl,IUI2Model
    {
        private ChartWizardController controller;
        private ChartWizardSavedAndTemplatesControl control;

        public string Caption
        {
            get
            {
                return Properties.Resources.WizardCaptionDefinitionStep;
            }
        }

        public System.Windows.Forms.UserControl CreateControl()
        {
            control = new ChartWizardSavedAndTemplatesControl();
            return control;
        }

        public void Activate(ControllerBase controller)
        {
            // A null controller marks the first activation; binding and the model-change
            // subscription happen once.
            bool controllerPropertySet = (this.controller == null);
            this.controller = (ChartWizardController) controller;
            if (controllerPropertySet)
            {
                control.InitializeController(this.controller);
                control.InitializeModel(this.controller.SavedChartsModel);
                this.controller.modelChangedHandler += controller_modelChangedHandler;
            }
            control.ViewActivated();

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
        /// Next and Finish move together: a selected chart whose ChartId is -1 disables both, and
        /// any other id enables both. This is recomputed on activation and on every model change.
        /// </summary>
        private void UpdateNavigation()
        {
            Guid key = controller.State.TaskId;
            controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", !(controller.SavedChartsModel.SelectedSavedChart.ChartId == -1));
            controller.Navigator.ViewManager.StoreProperty(key, "FinishEnabled", !(controller.SavedChartsModel.SelectedSavedChart.ChartId == -1));
        }

        public void UI2Model()
        {
        }
    }
}
