using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// ListBox whose items fade in as they are shown and which keeps the selected item in view.
    /// </summary>
    public class AnimatedListBox : ListBox
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            UIElement container = element as UIElement;
            if (container != null)
            {
                container.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, 1.0, new Duration(System.TimeSpan.FromMilliseconds(250))));
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
            {
                ScrollIntoView(SelectedItem);
            }
        }
    }
}
