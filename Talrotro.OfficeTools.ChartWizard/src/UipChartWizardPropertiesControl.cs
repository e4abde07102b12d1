/*
 * Drives the properties step. On its first activation it binds a ChartWizardPropertiesControl to
 * the chart model that matches the current path; each time it is shown it re-announces the view
 * and enables Next.
 */
using System;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.Wizard;
using Microsoft.ApplicationBlocks.UIProcess;

namespace Talrotro.OfficeTools.ChartWizard
{
    class UipChartWizardPropertiesControl : IUipControl,IUI2Model
    {
        private ChartWizardController controller;
        private ChartWizardPropertiesControl control;

        /// <summary>
        /// Definition items of the spread/ratio model on that path, otherwise of the
        /// multiple-security model; captured on the first activation only.
        /// </summary>
        private MultiSecurityDefinitionItems multiSecurityDefinitionItems;

        public string Caption
        {
            get
            {
                return Properties.Resources.WizardCaptionPropertiesStep;
            }
        }

        public System.Windows.Forms.UserControl CreateControl()
        {
            control = new ChartWizardPropertiesControl();
            return control;
        }

        public void Activate(ControllerBase controller)
        {
            bool controllerPropertySet = (this.controller == null);
            this.controller = (ChartWizardController)controller;

            // The model choice depends on the path at first activation; later activations keep
            // that binding even if the path changes.
            if (controllerPropertySet)
            {
                control.InitializeController(this.controller, "ChartWizardPropertiesControl");

                if (this.controller.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
                {
                    multiSecurityDefinitionItems = this.controller.TwoSecuritySpreadRatioModel.MultiSecurityDefinitionItems;
                }
                else
                {
                    multiSecurityDefinitionItems = this.controller.MultipleSecurityChartsModel.MultiSecurityDefinitionItems;
                }

                // Multiple-security uses MultipleSecurityChartsModel, spread/ratio uses its own
                // model, and every other path falls back to SingleSecurityChartsModel.
                if (this.controller.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
                {
                    control.InitializeModel(this.controller.MultipleSecurityChartsModel);
                }
                else if (this.controller.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
                {
                    control.InitializeModel(this.controller.TwoSecuritySpreadRatioModel);
                }
                else
                {
                    control.InitializeModel(this.controller.SingleSecurityChartsModel);
                }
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
        /// Next is always enabled on this step, whatever the model holds; the model-change handler
        /// only stores the same value again.
        /// </summary>
        private void UpdateNavigation()
        {
            Guid key = controller.State.TaskId;

            controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", true);

        }

        public void UI2Model()
        {
        }
    }
}
