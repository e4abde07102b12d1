/*
 * Hosts one chart wizard step inside a WinForms page. On WizardActivated it takes the wizard
 * controller and the current view name. On the first activation only, it builds the matching step
 * object and adds that step's user control to the page; later activations reuse both. DoNext and
 * DoBack copy the step's input into the model, deactivate the step and ask the controller to move.
 * DoFinish copies the input and then finishes. The fields stay null until WizardActivated has run,
 * so it must come before any navigation call.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.UIProcess;
using Talrotro.OfficeTools.ChartWizard;
using Talrotro.OfficeTools.Wizard;

namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class ChartWizardUipPage : WindowsFormControlView, IWizardViewTransition
    {
        /// <summary>
        /// Set from Controller on each WizardActivated; it receives the NavigatingNext,
        /// NavigatingBack and Finished calls.
        /// </summary>
        private ChartWizardController controller;
        /// <summary>
        /// Created on the first WizardActivated and kept for the life of the page, so one page
        /// hosts exactly one step.
        /// </summary>
        private IUipControl uipControl;
        /// <summary>
        /// Same instance as uipControl, held through its IUI2Model interface so the navigation
        /// methods can call UI2Model without a cast.
        /// </summary>
        private IUI2Model sameUipControl;

        public ChartWizardUipPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps a view name to a new step object and also stores it in sameUipControl; for example
        /// "ChartWizardFieldPicker" yields a UipChartWizardFieldControl. A name outside the six
        /// cases throws NotImplementedException.
        /// </summary>
        protected IUipControl CreateUipContoller(string view)
        {
            switch (view)
            {
                case "ChartWizardSecurityPicker":
                    UipChartWizardSecurityControl ucs = new UipChartWizardSecurityControl();
                    sameUipControl = ucs;
                    return ucs;
                case "ChartWizardFieldPicker":
                    UipChartWizardFieldControl uc = new UipChartWizardFieldControl();
                    sameUipControl = uc;
                    return uc;
                case "ChartWizardDefinitionControl":
                    UipChartWizardDefinitionControl udc = new UipChartWizardDefinitionControl();
                    sameUipControl = udc;
                    return udc;
                case "ChartWizardPropertiesControl":
                    UipChartWizardPropertiesControl upc = new UipChartWizardPropertiesControl();
                    sameUipControl = upc;
                    return upc;
                case "ChartWizardLayoutControl":
                    UipChartWizardLayoutControl ulc = new UipChartWizardLayoutControl();
                    sameUipControl = ulc;
                    return ulc;
                case "ChartWizardSavedAndTemplatesControl":
                    UipChartWizardSavedAndTemplatesControl utc = new UipChartWizardSavedAndTemplatesControl();
                    sameUipControl = utc;
                    return utc;
            }
            throw new System.NotImplementedException();
        }

        public bool DoNext()
        {
            // The model is updated before the step is deactivated and before the controller moves,
            // so the next view sees this step's values.
            sameUipControl.UI2Model();
            uipControl.Deactivate();
            controller.NavigatingNext();
            return true;
        }

        public bool DoBack()
        {
            sameUipControl.UI2Model();
            uipControl.Deactivate();
            controller.NavigatingBack();
            return true;
        }

        public bool DoCancel()
        {
            return true;
        }

        public bool DoFinish()
        {
            // Copies the step's values into the model before the controller completes the wizard;
            // no Deactivate call precedes it here.
            sameUipControl.UI2Model();
            controller.Finished();
            return true;
        }

        public bool SupportsNext
        {
            get { return true; }
        }

        public bool SupportsCancel
        {
            get { return true; }
        }

        public bool SupportsFinish
        {
            get
            {
                    // Finish is offered only when the current view is the navigator's last view;
                    // the cast requires the navigator to be a WizardNavigator.
                    return ((WizardNavigator)Controller.Navigator).LastViewName ==
                           Controller.Navigator.CurrentState.CurrentView;
            }
        }

        public void WizardActivated()
        {
            controller = (ChartWizardController) Controller;
            string viewName = Navigator.CurrentState.CurrentView;
            // Only the first activation builds and adds the user control; later ones go straight
            // to Activate on the existing step.
            if (CreateUipContollerOnce(viewName))
            {
                CreateUipControl();
            }
            uipControl.Activate(Controller);

            // This must be called here because on-first-entry trigger the Controder property change events before we
            // even call the start view. This causes events to happen too early, like UpdateNavigation.
            controller.ViewIsActivated(uipControl.Caption);   

        }

        public void Preload()
        {
        }
        private bool CreateUipContollerOnce(string view)
        {
            if (uipControl == null)
            {
                uipControl = CreateUipContoller(view);
                return true;
            }
            return false;

        }

        private void CreateUipControl()
        {
            // Requires uipControl to have been set by CreateUipContollerOnce.
            UserControl uc = uipControl.CreateControl();
            uc.BackColor = Color.Transparent;
            // if you do not set this with bolded white circles and white labels in your LongNavigation control then the entire
            // control would not be visible. The four labled circles would disappear from view.
            uc.Dock = DockStyle.Fill;
            Controls.Add(uc);

        }

    }
}
