/*
 * Runs the security-picker step. It limits how many securities the SecurityPickerControl accepts
 * for the current chart path. It gives the picker the matching chart model with the controller's
 * security list, security type model and source model, and keeps Next enabled only while a
 * selection exists. On the single-security path each list change copies the first security into
 * the chart model. Activate subscribes to the list and definition items every time it runs and
 * Deactivate unsubscribes them, so the two calls must alternate.
 */
using System.Collections.Generic;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.DataWizard;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.OfficeTools.Wizard;
using System;
using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;
using Microsoft.ApplicationBlocks.UIProcess;

namespace Talrotro.OfficeTools.ChartWizard
{
    public class UipChartWizardSecurityControl : IUipControl, IUI2Model
    {
        #region member variables

        private ChartWizardController controller;
        private SecurityPickerControl control;
        /// <summary>
        /// The controller's SecurityList, reassigned on each activation.
        /// </summary>
        private SecurityList list;

        //This is overwritten
        private MultiSecurityDefinitionItems multiSecurityDefinitionItems;
        /// <summary>
        /// Model set by the previous activation. On single or seasonality paths it is read before
        /// being reassigned, to restore its security into the list.
        /// </summary>
        private IChartsModel chartModel;

        #endregion

        #region IUipControl Members

        public string Caption
        {
            get { return Properties.Resources.SecurityStepCaption; }
        }

        public System.Windows.Forms.UserControl CreateControl()
        {
            control = new SecurityPickerControl();
            return control;
        }

        public void Activate(ControllerBase controller)
        {
            // A null controller marks the first activation; picker setup happens once.
            bool controllerPropertySet = (this.controller == null);
            this.controller = (ChartWizardController) controller;

            if (controllerPropertySet)
            {
                control.InitializeController(this.controller, "ChartWizardSecurityPicker");
                // Bookmarks are passed to the picker only when the registry setting is on and the
                // host application is Word.
                if (ApiRegistrySettings.IsChartBookmarksInWordEnabled && this.controller.AppType == ApplicationType.Word &&
                    this.controller.AppType == ApplicationType.Word)
                {
                    var fentatraBookmarks = ChartWizardController.FentatraBookmarks;
                    control.SetTalrotroBookmarks(fentatraBookmarks);
                }
            }

            if (this.controller.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath 
                || this.controller.ChartWizardPath == ChartWizardPath.SeasonalityChartPath)
            {
                control.MaxSelectedSecurities = 1;
                // chartModel and list still hold values from the previous activation here, so this
                // is skipped on the first activation. Otherwise the list is made to hold the
                // model's security: it is added to an empty list, or it replaces the first entry.
                if (chartModel != null && ((SingleSecurityChartsModel) chartModel).Security != null)
                {
                    if (list.Empty())
                    {
                        list.Add(((SingleSecurityChartsModel) chartModel).Security);
                    }
                    else
                    {
                        Security old = list.Securities[0];
                        list.Remove(old);
                        list.Add(((SingleSecurityChartsModel) chartModel).Security);
                    }
                }
            }

            else if (this.controller.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
            {
                // Up to 20 securities on the multiple-security path; the single, seasonality and
                // spread/ratio paths allow one, and other paths leave the limit unchanged.
                control.MaxSelectedSecurities = 20;
            }

            else if (this.controller.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
            {
                control.MaxSelectedSecurities = 1;
            }

            // Assigned after the restore above, so that block works on the list from the last
            // activation.
            list = this.controller.SecurityList;

            // Definition items whose Changed event is subscribed below: from the spread/ratio
            // model on that path, or from the multiple-security model otherwise.
            if (this.controller.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
            {
                multiSecurityDefinitionItems = this.controller.TwoSecuritySpreadRatioModel.MultiSecurityDefinitionItems;
            }
            else
            {
                multiSecurityDefinitionItems = this.controller.MultipleSecurityChartsModel.MultiSecurityDefinitionItems;
            }

            // Give model to the SecurityPicker UserControl
            if (this.controller.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
            {
                chartModel = this.controller.MultiSecurityNoSpreadRatioChartsModel;
                control.SetModel(chartModel, list, this.controller.SecurityTypeModel, this.controller.SecuritySourceModel);
            }
            else if (this.controller.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
            {
                // Spread/ratio uses a SetModel overload without the security list, in two-security
                // mode, and leaves chartModel as it was.
                control.SetModel(this.controller.TwoSecuritySpreadRatioModel, this.controller.SecurityTypeModel, this.controller.SecuritySourceModel, SecurityPickerControl.MultiSecurityChartMode.Two);
            }
            else
            {
                chartModel = this.controller.SingleSecurityChartsModel;
                control.SetModel(chartModel, list, this.controller.SecurityTypeModel, this.controller.SecuritySourceModel);
            }

            // Subscribed on every activation. Deactivate removes both handlers, so an activation
            // without a matching Deactivate adds them twice.
            list.Changed += OnSecurityListChange;
            multiSecurityDefinitionItems.Changed += multiSecurityDefinitionItems_Changed;
            UpdateNavigation();
        }

        void multiSecurityDefinitionItems_Changed(object sender, EventArgs e)
        {
            UpdateNavigation();
        }

        public void Deactivate()
        {
            list.Changed -= OnSecurityListChange;
            multiSecurityDefinitionItems.Changed -= multiSecurityDefinitionItems_Changed;
        }

        /// <summary>
        /// The single-security, seasonality and multiple-security paths enable Next when the
        /// security list is not empty, while spread/ratio needs at least one definition item. Other
        /// paths store nothing.
        /// </summary>
        private void UpdateNavigation()
        {
            Guid key = controller.State.TaskId;
            if (controller.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath 
                || controller.ChartWizardPath == ChartWizardPath.SeasonalityChartPath)
            {
                controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", !list.Empty());
            }
            else if (controller.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
            {
                controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled",  (controller.TwoSecuritySpreadRatioModel.MultiSecurityDefinitionItems.Count != 0));
            }
            else if (controller.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
            {
                controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", !list.Empty());
            }
        }

        private void OnSecurityListChange(object sender, EventArgs e)
        {
            // Only the single-security path copies the first listed security into the chart model.
            // Seasonality and multiple-security only recompute Next, and an empty list leaves the
            // model's security unchanged.
            if (controller.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
            {
                if (list.Securities != null && list.Securities.Length != 0)
                    ((SingleSecurityChartsModel) chartModel).Security = (Security) list.Securities.GetValue(0);
            }
            UpdateNavigation();
        }

        #endregion

        #region IUI2Model Members

        public void UI2Model()
        {
        }

        #endregion
    }
}
