/*
 * Lays out wizard output through a Builder, chosen by the controller's current path. The origin is
 * reset first. Only the single-security path places formulas; every other path is asserted to be
 * NonePath in debug builds and renders nothing.
 */
using System.Diagnostics;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util.Report;

namespace Talrotro.OfficeTools.ChartWizard
{
    public class ChartWizardRenderer
    {
        private readonly ChartWizardController controller;
        private readonly Builder builder;
                
        public ChartWizardRenderer(ChartWizardController controller, Builder builder)
        {
            this.controller = controller;
            this.builder = builder;
        }

        public void Render(IReportRenderer reportRenderer)
        {
            builder.ResetOrigin();

            // Reference comparison, so only the shared static instance matches.
            if(controller.ChartWizardPath == ChartWizardPath.SingleSecurityChartPath)
            {
                builder.PlaceSingleSecurityChartFormulas(reportRenderer);
                return;
            }
            else
            {
                Debug.Assert(controller.ChartWizardPath == ChartWizardPath.NonePath);                
            }
        }
    }
}
