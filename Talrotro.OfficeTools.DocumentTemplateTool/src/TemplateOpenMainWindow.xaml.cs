/*
 * Builds a TemplateOpen control from the cookie, adjusts its font, and places it in the
 * windowsFormsHost element; CreateRootElement only wraps the constructor.
 */
using System.Windows;
using System.Windows.Controls;


using Talrotro.Util;

namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Interaction logic for TemplateOpenMainWindow.xaml
    /// </summary>
    public partial class TemplateOpenMainWindow : UserControl
    {
        public static UIElement CreateRootElement(object cookie)
        {
            return new TemplateOpenMainWindow(cookie);
        }

        private TemplateOpen templateOpen;


        public TemplateOpenMainWindow(object smartClientCookie)
        {
            // Must run first: it creates windowsFormsHost from the XAML, which would still be null
            // when Child is assigned below.
            InitializeComponent();

            templateOpen = new TemplateOpen(smartClientCookie);
            ControlsAdjuster.AdjustFontForResolution(templateOpen);
            windowsFormsHost.Child = templateOpen;

            this.Visibility = Visibility.Visible;
        }
    }
}
