/*
 * A toggle button that opens a context menu below itself and can pass clicks on to two optional
 * commands. Whenever DropDownButtonCommand is set it also becomes the button's Command.
 * OnApplyTemplate hooks every MenuItem in the menu so that choosing one checks the button. OnClick
 * uses IsChecked to decide whether to open the menu or only uncheck the button. Image, Text and
 * Target are plain dependency properties that this code only stores.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public class DropDownToggleButton : ToggleButton
    {
        public static readonly DependencyProperty DropDownContextMenuProperty = DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu), typeof(DropDownToggleButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(DropDownToggleButton));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DropDownToggleButton));
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(UIElement), typeof(DropDownToggleButton));
        public static readonly DependencyProperty MainButtonCommandProperty = DependencyProperty.Register("MainButtonCommand", typeof(ICommand), typeof(DropDownToggleButton), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty DropDownButtonCommandProperty = DependencyProperty.Register("DropDownButtonCommand", typeof(ICommand), typeof(DropDownToggleButton), new FrameworkPropertyMetadata(null));

        public DropDownToggleButton()
        { }

        public ContextMenu DropDownContextMenu
        {
            get { return (ContextMenu)this.GetValue(DropDownContextMenuProperty); }
            set { this.SetValue(DropDownContextMenuProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)this.GetValue(ImageProperty); }
            set { this.SetValue(ImageProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public UIElement Target
        {
            get { return GetValue(TargetProperty) as UIElement; }
            set { SetValue(TargetProperty, value); }
        }

        public ICommand MainButtonCommand
        {
            get { return GetValue(MainButtonCommandProperty) as ICommand; }
            set { SetValue(MainButtonCommandProperty, value); }
        }

        public ICommand DropDownButtonCommand
        {
            get { return GetValue(DropDownButtonCommandProperty) as ICommand; }
            set { SetValue(DropDownButtonCommandProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (DropDownContextMenu == null)
                return;

            foreach (object entry in DropDownContextMenu.Items)
            {
                MenuItem item = entry as MenuItem;
                if (item == null)
                    continue;
                // Removing the handler before adding it keeps one handler per item when the
                // template is applied more than once. Items added to the menu after the template
                // is applied are not hooked.
                item.Click -= new RoutedEventHandler(DropDownToggleButton_Click);
                item.Click += new RoutedEventHandler(DropDownToggleButton_Click);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Assigning Command also lets that command's CanExecute drive the button's IsEnabled.
            if (e.Property == DropDownButtonCommandProperty)
            {
                Command = DropDownButtonCommand;
            }
        }

        /// <summary>
        /// base.OnClick is not called, so the button does not toggle itself, raise Click or run
        /// Command here. In this code IsChecked changes only in this method and in the menu item
        /// handler.
        /// </summary>
        protected override void OnClick()
        {
            // Without a menu a click does nothing at all, and neither command runs.
            if (DropDownContextMenu == null)
                return;

            if (DropDownButtonCommand != null)
            {
                DropDownButtonCommand.Execute(null);
            }
            DropDownContextMenu.PlacementTarget = this;
            DropDownContextMenu.Placement = PlacementMode.Bottom;

            // When IsChecked is false the menu opens and the button stays unchecked. When it is
            // true, or null for a three-state button, the button is unchecked and the menu does
            // not open. MainButtonCommand runs in both cases if it is set.
            if (IsChecked != null && !((bool)IsChecked))
            {
                DropDownContextMenu.IsOpen = true;
                if (MainButtonCommand != null)
                {
                    MainButtonCommand.Execute(null);
                }
            }
            else
            {
                IsChecked = false;
                if (MainButtonCommand != null)
                {
                    MainButtonCommand.Execute(null);
                }
            }
        }

        void DropDownToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Checks the button after a menu choice, so the next click takes the unchecking branch
            // in OnClick instead of opening the menu again.
            IsChecked = true;
        }
    }
}
