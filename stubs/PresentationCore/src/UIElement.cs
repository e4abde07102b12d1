// Stands in for WPF's System.Windows.UIElement (PresentationCore) under Mono, which has no WPF: a type
// only, so that a WinForms form holding a WPF element can load. Nothing is drawn.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class UIElement
    {
    }
}
