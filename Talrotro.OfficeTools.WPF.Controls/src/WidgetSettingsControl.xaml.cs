using System.Windows.Controls;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for WidgetSettingsControl.xaml
    /// </summary>
    public partial class WidgetSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of WidgetSettingsControl
        /// </summary>
        public WidgetSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of WidgetSettingsControl
        /// </summary>
        /// <param name="controlContent">User control content</param>
        public WidgetSettingsControl(StackPanel controlContent)
        {
            // Setting Content replaces the ScrollViewer from the XAML, so the supplied panel is
            // shown without scrolling.
            InitializeComponent();
            this.Content = controlContent;
        }

        /// <summary>
        /// Display the Setting Data
        /// </summary>
        /// <param name="controlContent">User control content</param>
        public void DisplaySettingData(Grid controlContent)
        {
            // Replaces any earlier settings content. The viewer scrolls in either direction only
            // when the content is larger than the control.
            this._scrollViewer.Content = controlContent;
        }

        /// <summary>
        /// Display the Setting Data
        /// </summary>
        /// <param name="controlContent">User control content</param>
        public void DisplaySettingData(UserControl controlContent)
        {
            this._scrollViewer.Content = controlContent;
        }
    }
}
