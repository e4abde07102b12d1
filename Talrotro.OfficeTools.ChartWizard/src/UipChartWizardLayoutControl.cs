/*
 * Drives the layout step. It binds a ChartWizardLayoutControl to the SingleSecurityChartsModel. On
 * every activation it turns the chart path, the linked cell range and a registry setting into the
 * formula, preview and theme options it offers. Finish stays enabled unless a formula is to be
 * rendered without a target address, and this is rechecked on model changes and on the control's
 * UpdateNavigation event.
 */
using System;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.Wizard;
using Talrotro.Util;
using Microsoft.ApplicationBlocks.UIProcess;

namespace Talrotro.OfficeTools.ChartWizard
{
    class UipChartWizardLayoutControl : IUipControl, IUI2Model
    {
        private ChartWizardController controller;
        private ChartWizardLayoutControl control;

        public string Caption
        {
            get
            {
                return Properties.Resources.WizardCaptionLayoutStep;
            }
        }

        public System.Windows.Forms.UserControl CreateControl()
        {
            control = new ChartWizardLayoutControl();
            return control;
        }

        public void Activate(ControllerBase controller)
        {
            // A null controller marks the first activation; binding and subscriptions happen once.
            bool controllerPropertySet = (this.controller == null);
            this.controller = (ChartWizardController)controller;
            if (controllerPropertySet)
            {
                control.InitializeController(this.controller, "ChartWizardLayoutControl");
                control.InitializeModel(this.controller.SingleSecurityChartsModel);
                this.controller.modelChangedHandler += controller_modelChangedHandler;
                control.UpdateNavigation += control_UpdateNavigation;
            }

            // SecurityLinkedCellRange will not be defined yet if security is not defined yet
            // This is likely a single security chart linked to a entry cell
            // But edge case where a single security chart with security already defined via C&S.
            if (this.controller.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
            {
                // Formula options are offered only when the single-security model has a non-empty
                // linked cell range; on other paths the setting is left as it was.
                var linkedCellRange = this.controller.SingleSecurityChartsModel.SecurityLinkedCellRange;

                if (linkedCellRange != null && linkedCellRange.Length > 0)
                {
                    control.FormulaOptionsEnabled = true;
                }
                else
                {
                    control.FormulaOptionsEnabled = false;
                }
            }

            // Preview is offered for template, edit and drag-drop charts. Edit and drag-drop also
            // store BackEnabled false for this task, so the user cannot step back from layout.
            if (this.controller.ChartWizardPath == ChartWizardPath.TemplatesChartPath)
            {
                control.PreviewOptionEnabled = true;
            }
            else if (this.controller.ChartWizardPath == ChartWizardPath.EditChartPath ||
                     this.controller.ChartWizardPath == ChartWizardPath.DragDropChartPath)
            {
                control.PreviewOptionEnabled = true;

                // changing the back button enabled value here is a bit of hack but it works better
                // than changing the order of methods being executed in the pipl 

                Guid key = this.controller.State.TaskId;
                this.controller.Navigator.ViewManager.StoreProperty(key,"BackEnabled", false); ;
            }
            else
            {
                control.PreviewOptionEnabled = false; 
            }

            // Theme options follow the DisableGExcelSvCharts registry value: false enables them,
            // anything else disables them.
            if (ApiRegistrySettings.DisableGExcelSvCharts.Value == false)
            {
                control.ThemeOptionEnabled = true;
            }
            else
            {
                control.ThemeOptionEnabled = false;
            }

            // The control is told it is active only after all option flags are set.
            control.ViewActivated();

            UpdateNavigation();
        }

        void controller_modelChangedHandler()
        {
            UpdateNavigation();
        }

        void control_UpdateNavigation(object sender, EventArgs e)
        {
            UpdateNavigation();
        }

        public void Deactivate()
        {
        }
        /// <summary>
        /// Finish is disabled only when RenderFormula is set and RenderedFormulaAddress is null.
        /// For example, RenderFormula true with an address, or RenderFormula false, enables it.
        /// </summary>
        private void UpdateNavigation()
        {
            Guid key = controller.State.TaskId;
            if (controller.RenderFormula && controller.RenderedFormulaAddress == null)
            {
                controller.Navigator.ViewManager.StoreProperty(key, "FinishEnabled", false);
            }
            else
            {
                controller.Navigator.ViewManager.StoreProperty(key, "FinishEnabled", true);
            }
        }

        public void UI2Model()
        {
        }
    }
}
