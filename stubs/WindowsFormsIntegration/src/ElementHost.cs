// Stands in for WPF's System.Windows.Forms.Integration.ElementHost under Mono, which has no WPF: an empty
// placeholder control that keeps the WPF element it is given but cannot show it.
using System.Drawing;
using System.Reflection;
using System.Windows;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
        public ElementHost()
        {
            BackColor = Color.WhiteSmoke;
        }

        public UIElement Child { get; set; }
    }
}
