/*
 * A date/time entry control built from a check box, a read-only text box and two repeat buttons,
 * all taken from a XAML template that is parsed and applied in the constructor. Keyboard,
 * mouse-wheel and button input is turned into calls on a BlockManager. That manager is rebuilt
 * whenever Format or CustomFormat changes and is told to Render whenever Value changes. The check
 * box decides whether there is a value at all: when it is unchecked, Value reads as null and the
 * text box is disabled.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Globalization;
using Talrotro.OfficeTools.WPF.Controls.Utils;
using System.ComponentModel;
using System.Windows.Markup;
using System.Timers;
using System.Windows.Threading;

namespace Talrotro.OfficeTools.WPF.Controls
{
    [DefaultBindingProperty("Value")]
    public class TimePicker : Control
    {
        private CheckBox _checkBox;
        internal TextBox _textBox;
        private Popup _popUp;
        private BlockManager _blockManager;
        private ICommand _arrowUpCommand;
        private ICommand _arrowDownCommand;
        private string _customFormat;
        private DateTimePickerFormat _format;

        [Category("TimePicker")]
        public bool ShowCheckBox
        {
            get
            {
                return (_checkBox.Visibility == Visibility.Visible);
            }
            set
            {
                if (value)
                {
                    _checkBox.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hiding the check box also forces Checked to true, so a hidden box never
                    // leaves Value null or the text box disabled.
                    _checkBox.Visibility = Visibility.Collapsed;
                    Checked = true;
                }
            }
        }

        [Category("TimePicker")]
        public bool ShowDropDown
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        [Category("TimePicker")]
        public bool Checked
        {
            get
            {
                // IsChecked is a bool?, so comparing it with true maps both false and an
                // indeterminate null to false.
                return _checkBox.IsChecked == true;
            }
            set
            {
                _checkBox.IsChecked = value;
            }
        }


        [Category("TimePicker")]
        private string FormatString
        {
            get
            {
                // Custom with a null or empty CustomFormat falls back to _defaultFormat. Time
                // follows the current culture's long time pattern, so its layout can differ
                // between machines.
                switch (Format)
                {
                    case DateTimePickerFormat.Custom:
                        if (string.IsNullOrEmpty(this.CustomFormat))
                        {
                            return _defaultFormat;
                        }
                        return this.CustomFormat;
                    case DateTimePickerFormat.Long:
                        return "dddd, MMMM dd, yyyy";
                    case DateTimePickerFormat.Short:
                        return "M/d/yyyy";
                    case DateTimePickerFormat.Time:
                        return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                    default:
                        return _defaultFormat;
                }
            }
        }

        /// <summary>
        /// Declared below FormatString, but field initializers run before any constructor body, so
        /// it is already set when the constructor first reads FormatString.
        /// </summary>
        private string _defaultFormat = "MM/dd/yyyy hh:mm:ss tt";

        [Category("TimePicker")]
        public string CustomFormat
        {
            get
            {
                return _customFormat;
            }
            set
            {
                _customFormat = value;
                // The manager is recreated, not updated, so it always works from the new pattern.
                // Setting CustomFormat while Format is not Custom still rebuilds it, with an
                // unchanged pattern.
                _blockManager = new BlockManager(this, FormatString);
            }

        }

        [Category("TimePicker")]
        public DateTimePickerFormat Format
        {
            get
            {
                return this._format;
            }
            set
            {
                this._format = value;
                _blockManager = new BlockManager(this, FormatString);
            }
        }

        #region Dependency Properties
        /// <summary>
        /// DateTime.Now is evaluated once, when the static field initializes, so every instance
        /// defaults to that same moment and not to its own creation time. The remaining arguments
        /// make bindings two-way by default, hook up OnValueChanged and CoerceValue, prohibit
        /// animating the value, and push bound updates on every change.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            new PropertyChangedCallback(OnValueChanged),
            new CoerceValueCallback(CoerceValue),
            true,
            System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            ));

        [Category("TimePicker")]
        public DateTime? Value
        {
            get
            {
                // An unchecked picker reads as null although the stored value is kept; checking it
                // again brings that value back.
                if (Checked)
                {
                    return ((DateTime?)(this.GetValue(ValueProperty)));
                }
                return null;
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TimePicker)._blockManager.Render();

        }

        static object CoerceValue(DependencyObject d, object value)
        {
            // Returns the value unchanged, so no range is enforced here.
            return value;
        }

        internal DateTime InternalValue
        {
            get
            {
                // Maps a missing value to DateTime.MinValue, so ToString on an unchecked picker
                // prints MinValue rather than an empty string.
                return (this.Value ?? DateTime.MinValue);
            }
        }

        #endregion

        public TimePicker()
            : base()
        {
            // Must come before anything else, because Checked, ShowCheckBox and every handler
            // dereference the check box and text box it looks up.
            Initializ();
            _blockManager = new BlockManager(this, FormatString);
        }

        #region Implementation
        private void Initializ()
        {
            this.Template = GetTemplate();
            // ApplyTemplate builds the visual tree right away, which FindName needs in order to
            // return the named parts during construction.
            this.ApplyTemplate();

            _checkBox = (CheckBox)Template.FindName("checkBox", this);
            _textBox = (TextBox)Template.FindName("textBox", this);

            _popUp = new Popup();
            _popUp.PlacementTarget = _textBox;
            _popUp.Placement = PlacementMode.Bottom;

            _checkBox.Checked += new RoutedEventHandler(_checkBox_Checked);
            // Checked and Unchecked share one handler, which copies the current state into the
            // text box's IsEnabled.
            _checkBox.Unchecked += new RoutedEventHandler(_checkBox_Checked);

            MouseWheel += new System.Windows.Input.MouseWheelEventHandler(Dameer_MouseWheel);
            // The control itself takes no keyboard focus, so keys land on the inner text box and
            // reach _textBox_PreviewKeyDown.
            Focusable = false;


            // With an arrow cursor, no drag and drop, no context menu and read-only text, the
            // block manager's calls are the only input paths wired up here.
            _textBox.Cursor = System.Windows.Input.Cursors.Arrow;
            _textBox.AllowDrop = false;
            _textBox.GotFocus += new RoutedEventHandler(_textBox_GotFocus);

            _textBox.PreviewMouseUp += new MouseButtonEventHandler(_textBox_PreviewMouseUp);
            _textBox.PreviewKeyDown += new KeyEventHandler(_textBox_PreviewKeyDown);

            _textBox.ContextMenu = null;

            // Starts disabled unless the box is checked, since a new CheckBox is unchecked; the
            // Checked handler keeps the two in step afterwards.
            _textBox.IsEnabled = this.Checked;
            _textBox.IsReadOnly = true;
        }

        private void _textBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _popUp.IsOpen = !_popUp.IsOpen;
        }

        void _checkBox_Checked(object sender, RoutedEventArgs e)
        {
            _textBox.IsEnabled = this.Checked;
        }


        void Dameer_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Only the sign of Delta counts: a notch reporting 120 steps +1, -120 steps -1, and a
            // fast spin reporting 240 still steps only once.
            _blockManager.Change(e.Delta < 0 ? -1 : 1, true);
        }

        void _textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus and mouse-up both call ReSelect, so a click anywhere in the text is handled
            // the same way as tabbing in.
            _blockManager.ReSelect();
        }

        void _textBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _blockManager.ReSelect();
        }

        void _textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The cast keeps the Key enumeration's numeric value for the digit test below.
            byte keyValue = (byte)e.Key;
            if (e.Key == Key.Left)
            {
                _blockManager.Left();
            }
            else if (e.Key == Key.Right)
            {
                _blockManager.Right();
            }
            else if (e.Key == Key.Up)
            {
                _blockManager.Change(1, true);
            }
            else if (e.Key == Key.Down)
            {
                _blockManager.Change(-1, true);
            }
            // Key.D0 through Key.D9 are 34 to 43 in WPF's Key enumeration, so keyValue - 34 is the
            // digit typed: pressing 7 gives Key.D7, which is 41, and calls ChangeValue(7).
            // Number-pad keys lie outside this range and are not passed on.
            if ((keyValue >= 34 && keyValue <= 43))
            {
                _blockManager.ChangeValue(keyValue - 34);
            }

            // Every key except Tab is marked handled, so the text box never inserts characters
            // itself, while Tab can still move focus out.
            if (e.Key != System.Windows.Input.Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Create control template of user control
        /// </summary>
        /// <returns>Template of user control</returns>
        private ControlTemplate GetTemplate()
        {
            // The repeat buttons bind their Command to ArrowUpCommand and ArrowDownCommand on the
            // templated parent. Initializ looks up checkBox and textBox by these names, so
            // renaming them breaks construction.
            return (ControlTemplate)XamlReader.Parse(
                @"<ControlTemplate
					xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
					xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                    <ControlTemplate.Resources>
                        <SolidColorBrush x:Key=""GlyphBrush"" Color=""#444"" />
                        <LinearGradientBrush x:Key=""DarkBrush"" StartPoint=""0,0"" EndPoint=""0,1"">
                            <GradientBrush.GradientStops>
                                <GradientStopCollection>
                                    <GradientStop Color=""#FFF"" Offset=""0.0""/>
                                    <GradientStop Color=""#AAA"" Offset=""1.0""/>
                                </GradientStopCollection>
                            </GradientBrush.GradientStops>
                        </LinearGradientBrush>
                        <Style x:Key=""NumericUpDownButton"" TargetType=""{x:Type RepeatButton}"">
                            <Setter Property=""Height"" Value=""8.8""/>
                            <Setter Property=""Width"" Value=""15""/>
                        </Style>
                    </ControlTemplate.Resources>                        
                    <StackPanel Margin=""0,0,0,0"" Orientation=""Horizontal"" VerticalAlignment=""Center"" HorizontalAlignment=""Left"">
                        <CheckBox Name=""checkBox"" VerticalAlignment=""Center"" />
                        <TextBox Name=""textBox"" BorderThickness=""0"" BorderBrush=""Transparent""  MinWidth=""60""/>
                            <StackPanel x:Name=""_buttons"" Orientation=""Vertical"" Margin=""-3,0,1,0""
                                    HorizontalAlignment=""Center"" VerticalAlignment=""Center"">
                                <RepeatButton x:Name=""buttonUp"" Style=""{StaticResource NumericUpDownButton}"" Command=""{Binding Path=ArrowUpCommand, RelativeSource={RelativeSource TemplatedParent}}"" >
                                    <Path 
                                      Name=""ArrowUp""                                   
                                      Fill=""{StaticResource GlyphBrush}""
                                      HorizontalAlignment=""Center""
                                      VerticalAlignment=""Center""                  
                                      Data=""M0,0 L2,0 2,1 3,1 3,2 4,2 4,3 5,3 5,4 4,4 4,5 3,5 3,6 2,6 2,7 0,7 0,6 1,6 1,5 2,5 2,4 3,4 3,3 2,3&#xd;&#xa;2,2 1,2 1,1 0,1 z"">
                                        <Path.LayoutTransform>
                                            <RotateTransform Angle=""-90""/>
                                        </Path.LayoutTransform>
                                    </Path>
                                </RepeatButton>
                                <RepeatButton x:Name=""buttonDown"" Style=""{StaticResource NumericUpDownButton}"" Command=""{Binding Path=ArrowDownCommand, RelativeSource={RelativeSource TemplatedParent}}"" >
                                    <Path 
                                      Name=""ArrowDown""                                     
                                      Fill=""{StaticResource GlyphBrush}""
                                      HorizontalAlignment=""Center""
                                      VerticalAlignment=""Center""                  
                                      Data=""M0,0 L2,0 2,1 3,1 3,2 4,2 4,3 5,3 5,4 4,4 4,5 3,5 3,6 2,6 2,7 0,7 0,6 1,6 1,5 2,5 2,4 3,4 3,3 2,3&#xd;&#xa;2,2 1,2 1,1 0,1 z"">
                                        <Path.LayoutTransform>
                                            <RotateTransform Angle=""90""/>
                                        </Path.LayoutTransform>
                                    </Path>
                                </RepeatButton>
                            </StackPanel>
                        </StackPanel>                
                </ControlTemplate> ");
        }

        public override string ToString()
        {
            return InternalValue.ToString();
        }

        public ICommand ArrowUpCommand
        {
            get
            {
                if (_arrowUpCommand == null)
                {
                    // Created once and cached, so the template binding and any later read share
                    // one instance. Its can-execute predicate always returns true, so the buttons
                    // are never disabled by the command.
                    _arrowUpCommand = new RelayCommand(param => this.ArrowUp(),
                        param => true );
                }
                return _arrowUpCommand;
            }
        }
        public ICommand ArrowDownCommand
        {
            get
            {
                if (_arrowDownCommand == null)
                {
                    _arrowDownCommand = new RelayCommand(param => this.ArrowDown(), 
                        param => true );
                }
                return _arrowDownCommand;
            }
        }    
        
        private void ArrowUp()
        {
            // The up button, the Up key and an upward wheel notch all end in the same Change(1,
            // true) call; the down paths mirror this with -1.
            _blockManager.Change(1, true);
        }

        private void ArrowDown()
        {
            _blockManager.Change(-1, true);
        }
        #endregion
    }
}
