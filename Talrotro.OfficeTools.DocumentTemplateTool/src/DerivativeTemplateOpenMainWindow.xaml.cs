/*
 * Shows the derivative template dialog, a Windows Forms control, inside a WPF user control through
 * its windowsFormsHost element. CreateRootElement is the static entry point, and the cookie it
 * receives is passed on to the dialog.
 */
using System.Windows;
using System.Windows.Controls;

using Talrotro.Util;
using System.Windows.Forms.Integration;


namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class DerivativeTemplateOpenMainWindow : UserControl
    {
        private DerivativeTemplateOpen derivativeTemplateOpen;

        public static UIElement CreateRootElement(object cookie)
        {
            return new DerivativeTemplateOpenMainWindow(cookie);
        }

        public DerivativeTemplateOpenMainWindow(object smartClientCookie)
        {
            InitializeComponent();

            derivativeTemplateOpen = new DerivativeTemplateOpen(smartClientCookie);
            // The font is adjusted for the screen resolution before the dialog is placed in the
            // host.
            ControlsAdjuster.AdjustFontForResolution(derivativeTemplateOpen);
            this.windowsFormsHost.Child = derivativeTemplateOpen;
            Visibility = Visibility.Visible;
        }
    }
}
