// Test-only stand-ins for the PresentationCore/PresentationFramework types that SectionPanel.cs names (Mono has
// no WPF); DependencyProperty and DependencyObject are WindowsBase's own.
namespace System.Windows
{
    public class UIElement : DependencyObject { }

    public class UIPropertyMetadata : PropertyMetadata
    {
        public UIPropertyMetadata(object defaultValue) : base(defaultValue) { }
    }
}

namespace System.Windows.Controls
{
    public class ControlTemplate { }

    public class Control : UIElement
    {
        public ControlTemplate Template { get; set; }
        public bool ApplyTemplate() { return true; }
    }
}

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        public static object Parse(string xaml) { return new Controls.ControlTemplate(); }
    }
}
