using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>Command Extensions for Generic UI elements.</summary>
    public class UIElementCommandExtension
    {
        //Table to store GenericCommand associated with the UIElement; it holds each element weakly,
        //so an entry goes when its element is collected
        private static ConditionalWeakTable<UIElement, ICommand> _genericCommandsManager = new ConditionalWeakTable<UIElement, ICommand>();

        /// <summary>
        /// Defaults to null. The callback runs on every change and keeps the dictionary and mouse
        /// handler in step.
        /// </summary>
        public static readonly DependencyProperty GenericCommandProperty =
            DependencyProperty.RegisterAttached("GenericCommand",
                typeof(ICommand),
                typeof(UIElementCommandExtension),
                new PropertyMetadata(null, OnGenericCommandChanged));

        /// <summary>Gets the generic command.</summary>
        public static ICommand GetGenericCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(GenericCommandProperty);
        }

        /// <summary>Sets the generic command.</summary>
        public static void SetGenericCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(GenericCommandProperty, value);
        }

        /// <summary>Called when a GenericCommand changed.</summary>
        private static void OnGenericCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = d as UIElement;
            ICommand command;
            // Entries are keyed by the element itself. The mouse handler is attached only
            // when the key is first added, so it is hooked once per element.
            if (!_genericCommandsManager.TryGetValue(uiElement, out command))
            {
                uiElement.MouseLeftButtonDown += MouseLeftButtonDown;
                _genericCommandsManager.Add(uiElement, e.NewValue as ICommand);
            }
            else
            {
                // Setting the command back to null is the only path that removes the entry and
                // detaches the handler.
                if (e.NewValue == null)
                {
                    _genericCommandsManager.Remove(uiElement);
                    uiElement.MouseLeftButtonDown -= MouseLeftButtonDown;
                }
                else
                {
                    _genericCommandsManager.Remove(uiElement);
                    _genericCommandsManager.Add(uiElement, e.NewValue as ICommand);
                }
            }
        }

        /// <summary>Handles the MouseLeftButtonDown event of the OnGenericCommandChanged control.</summary>
        private static void MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var uiElement = sender as UIElement;
            ICommand command;
            if (_genericCommandsManager.TryGetValue(uiElement, out command))
            {
                // The command runs with a null parameter, and CanExecute is not consulted.
                command.Execute(null);
            }
        }
    }
}
