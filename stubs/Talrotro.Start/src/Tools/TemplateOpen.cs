// Starts Talrotro.OfficeTools.DocumentTemplateTool's template library (TemplateOpen) and derivatives library (DerivativeTemplateOpen) as the
// SmartClient does through TemplateOpenMainWindow/DerivativeTemplateOpenMainWindow.CreateRootElement(cookie):
// the same WinForms control, font-adjusted, without the WPF shell (WPF does not run under Mono).
// The services it reaches are set by TALROTRO_HFN_PROXY, TALROTRO_TERMINAL_INI, TALROTRO_SMARTCLIENT_APPS
// (see stubs/Talrotro.TemplateServices).
using System.Collections.Generic;
using System.Windows.Forms;
using Talrotro.OfficeTools.DocumentTemplateTool;
using Talrotro.Util;

namespace Talrotro.Start
{
    static class TemplateOpenTool
    {
        public static Form Start(IDictionary<string, string> parameters)
        {
            return SmartClientWindow.Open("Talrotro Template Library", parameters, cookie => Adjusted(new TemplateOpen(cookie)));
        }

        public static Form StartDerivatives(IDictionary<string, string> parameters)
        {
            return SmartClientWindow.Open("Talrotro Derivatives Library", parameters, cookie => Adjusted(new DerivativeTemplateOpen(cookie)));
        }

        static Control Adjusted(TemplateOpen templateOpen)
        {
            ControlsAdjuster.AdjustFontForResolution(templateOpen);
            return templateOpen;
        }
    }
}
