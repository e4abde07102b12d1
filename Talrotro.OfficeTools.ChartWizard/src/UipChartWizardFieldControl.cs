/*
 * Runs the field-selection step. It wraps a FieldSelectionControl, configures it for the
 * controller's current ChartWizardPath, and turns the picked fields into the controller's
 * FieldList. On the single-security path the picked field also becomes the chart model's Field. It
 * listens to the control's StateUpdate, the controller's model changes, the definition items'
 * Changed event and the wizard state's StateChanged. Path, yellow-key and reset changes rebuild
 * the control's filters, and every selection change re-evaluates whether Next is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.TSFieldsSearchTool;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.OfficeTools.Wizard;
using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;
using Microsoft.ApplicationBlocks.UIProcess;

namespace Talrotro.OfficeTools.ChartWizard
{
    public class UipChartWizardFieldControl : IUipControl, IUI2Model
    {
        FieldSelectionControl control;
        private ChartWizardController controller;
        public string Caption
        {
            get { 

                    return Properties.Resources.WizardCaptionFieldStep;

            }
        }

        public System.Windows.Forms.UserControl CreateControl()
        {
            control = new FieldSelectionControl();
            return control;
        }

        public void Activate(ControllerBase controller)
        {
            // A null controller marks the first activation; the subscriptions below are made only
            // then.
            bool controllerPropertySet = (this.controller == null);

            this.controller = (ChartWizardController)controller;
            control.Enabled = true;
            WizardController.NextEnabled = false;  //Disable Next during Market Sector & Security Type Changes --- Set FieldList below
            WizardController.FinishEnabled = false; // Disable Finish
            if (controllerPropertySet)
            {
                control.InitializeController(this.controller, "ChartWizardFieldPicker");
                this.controller.modelChangedHandler += controller_modelChangedHandler;
                this.controller.MultipleSecurityChartsModel.MultiSecurityDefinitionItems.Changed +=
                    MultiSecurityDefinitionItems_Changed;
                control.StateUpdate += _fieldsSearchView_SetBusinessModel;

                WizardController.State.StateChanged += State_StateChanged;
            }

            InitializePath();
            ResetUI();
            GetBusinessModel();
            control.ViewActivated();
            control.DisableMarketDropDownButton();

            control.SingleFieldSelectionMode = true; //  allow only one field to be selected

            // Next and Finish were forced off above. This recomputes only Next from the restored
            // selection, so Finish stays off on this step.
            UpdateNavigation();
        }

        void MultiSecurityDefinitionItems_Changed(object sender, EventArgs e)
        {
            UpdateNavigation();
        }

        void controller_modelChangedHandler()
        {
            UpdateNavigation();
        }

        public void UpdateModel()
        {
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// Sets up the control ahead of activation: it creates the control if needed and resets it
        /// with the current filters. When no yellow keys are selected, the Equity market sector is
        /// added as both key and value, so the control starts with a sector.
        /// </summary>
        public void Preload()
        {
            CreatePageControl();
            SortedList selectedYellowKeys = WizardController.SelectedYellowKeys;
            if (selectedYellowKeys.Count == 0)
            {
                var ms = MARKETSECTOR.Equity.ToString();
                selectedYellowKeys.Add(ms, ms);
            }

            control.ResetUI(GetContentFilter(), selectedYellowKeys);
        }

        /// <summary>
        /// Creates and wires the control only when none exists, so repeated Preload calls reuse one
        /// control.
        /// </summary>
        private void CreatePageControl()
        {
            if (control == null)
            {
                control = new FieldSelectionControl();
                control.StateUpdate += _fieldsSearchView_SetBusinessModel;
                WizardController.State.StateChanged += State_StateChanged;
                control.InitializeController(WizardController, "FieldSelectionControl");
            }
        }

        /// <summary>
        /// Null gives false, and an empty collection gives true because the loop never runs.
        /// Otherwise every item needs at least one field. For example, items with 2 and 0 fields
        /// return false at the second item.
        /// </summary>
        private bool TestAllMultiSecurityDefinitionItemsContainFields(MultiSecurityDefinitionItems multiSecurityDefinitionItems)
        {
            if (multiSecurityDefinitionItems != null){
                foreach (var s in multiSecurityDefinitionItems)
                {
                    if (s.Fields.Count == 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the Next rule by path. The multiple-security and two-security spread/ratio paths
        /// need every definition item of their model to have a field. Any other path needs at least
        /// one entry in FieldList. The result is stored as NextEnabled for this task.
        /// </summary>
        private void UpdateNavigation()
        {
            Guid key = controller.State.TaskId;
            bool isNextEnabled = false;

            if (WizardController.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath )
            {
                if (controller.MultipleSecurityChartsModel != null)
                {
                    isNextEnabled =
                        TestAllMultiSecurityDefinitionItemsContainFields(
                            controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems);
                }
            }
            else if (WizardController.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
            {
                if (controller.TwoSecuritySpreadRatioModel != null)
                {
                    isNextEnabled =
                        TestAllMultiSecurityDefinitionItemsContainFields(
                            controller.TwoSecuritySpreadRatioModel.MultiSecurityDefinitionItems);
                }
            }
            else
            {
                if (controller.FieldList.Length != 0)
                {
                    isNextEnabled = true; 
                }
            }
            controller.Navigator.ViewManager.StoreProperty(key, "NextEnabled", isNextEnabled);

        }

        /// <summary>
        /// Handles the control's StateUpdate by copying its selected fields into the controller's
        /// FieldList. On the single-security path only the first selected field becomes the chart
        /// field, and an empty selection leaves the model's field unchanged.
        /// </summary>
        private void _fieldsSearchView_SetBusinessModel(object sender, EventArgs e)
        {
            var fieldList = control.SelectedFields;
            WizardController.FieldList = fieldList;
            if (WizardController.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
            {
                if (fieldList.Length != 0)
                    controller.SingleSecurityChartsModel.Field = (IField) fieldList.GetValue(0);
            }
            UpdateNavigation();
        }


        private void InitializePath()
        {
            // Single-security charts show one field type; every other path shows zero.
            int numberOfFieldTypes = ((WizardController.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
                                          ? 1
                                          : 0);
            control.NumberOfFieldTypesShown = numberOfFieldTypes;

            // Any path not matched below leaves the control's WizardPath as it was.
            if (WizardController.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
                control.WizardPath = TalrotroFieldsControl.WIZARD_PATH.SINGLE_SECURITY_CHART;

            if (WizardController.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
                control.WizardPath = TalrotroFieldsControl.WIZARD_PATH.MULTI_SECURITY_CHART;

            if (WizardController.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
                control.WizardPath = TalrotroFieldsControl.WIZARD_PATH.EXP_TWO_SECURITY_SPREAD_RATIO_CHART;

            if (WizardController.ChartWizardPath == ChartWizardPath.SeasonalityChartPath)
                control.WizardPath = TalrotroFieldsControl.WIZARD_PATH.SEASONALITY_PATH;
                
                
        }

        /// <summary>
        /// The multiple-security and spread/ratio paths pass their chart model to the control along
        /// with filters, yellow keys and fields; other paths use the overload without a model.
        /// </summary>
        private void GetBusinessModel()
        {
            if (WizardController.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
                control.GetBusinessModel(GetContentFilter(), WizardController.SelectedYellowKeys, WizardController.FieldList,
                                         controller.MultiSecurityNoSpreadRatioChartsModel);

            else if (WizardController.ChartWizardPath == ChartWizardPath.TwoSecuritySpreadRatioChartPath)
                control.GetBusinessModel(GetContentFilter(), WizardController.SelectedYellowKeys, WizardController.FieldList,
                                         controller.TwoSecuritySpreadRatioModel);
            else 
                control.GetBusinessModel(GetContentFilter(), WizardController.SelectedYellowKeys, WizardController.FieldList);
        }

        /// <summary>
        /// Same object as controller, so it is null until the first Activate.
        /// </summary>
        private ChartWizardController WizardController
        {
            get
            {
                return controller;
            }
        }

        private void ResetUI()
        {
            control.ResetUI(GetContentFilter(), WizardController.SelectedYellowKeys);
        }

        /// <summary>
        /// Builds the content-type filter, with each entry's key equal to its value. On the
        /// multiple-security path a ChartPeriod beyond Day2 gives only RealTime, otherwise only
        /// Historical. Other paths allow Historical, RealTime and Static.
        /// </summary>
        private SortedList GetContentFilter()
        {
            SortedList contentFilter = new SortedList();
            string cf;
            if (WizardController.ChartWizardPath == ChartWizardPath.MultipleSecurityChartPath)
            {
                if (WizardController.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod > ChartPeriodType.Day2)
                {
                    cf = "RealTime";
                    contentFilter.Add(cf, cf);
                }
                else
                {
                    cf = "Historical";
                    contentFilter.Add(cf, cf);
                }
            }
            else
            {
                cf = "Historical";
                contentFilter.Add(cf, cf);
                cf = "RealTime";
                contentFilter.Add(cf, cf);
                cf = "Static";
                contentFilter.Add(cf, cf);
            }

            return contentFilter;
        }

        /// <summary>
        /// Rebuilds the control when shared wizard state changes. A path change reapplies the path
        /// and filters, a yellow-key change reapplies filters, and ResetPostSecurityPickerViews
        /// resets the control; other keys are ignored.
        /// </summary>
        private void State_StateChanged(object sender, StateChangedEventArgs e)
        {
            switch (e.Key)
            {

                case "ChartWizardPath":
                    InitializePath();
                    control.SetNewFilters(GetContentFilter(), WizardController.SelectedYellowKeys);
                    break;
                case "SelectedYellowKeys":
                    control.SetNewFilters(GetContentFilter(), WizardController.SelectedYellowKeys);
                    break;
                case "ResetPostSecurityPickerViews":
                    ResetUI();
                    break;

            }
        }

        public void UI2Model()
        {
        }
    }
}
