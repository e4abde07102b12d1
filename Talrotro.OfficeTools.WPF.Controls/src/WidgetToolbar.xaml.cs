using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for WidgetToolbar.xaml
    /// </summary>
    public partial class WidgetToolbar : UserControl
    {
        public delegate void OnExportClickedRequiredHandler (Object sender, EventArgs e);
        /// <summary>
        /// Pack URI of a cursor embedded as a resource in this assembly.
        /// </summary>
        private const string CURSOR_PATH = "/Talrotro.OfficeTools.WPF.Controls;component/Images/excel_drag_cursor.cur";
        private Cursor _customCursor;

        /// <summary>
        /// Initializes a new instance of WidgetToolbar
        /// </summary>
        public WidgetToolbar()
        {
            InitializeComponent();
            // The cursor is released in UserControl_Unloaded and created again on the next Loaded.
            _customCursor = GenerateCustomCursor();
            this._dragDropIcon.MouseLeftButtonDown += Image_Export_Clicked;
            this.Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_customCursor == null)
            {
                _customCursor = GenerateCustomCursor();
            }
        }

        private Cursor GenerateCustomCursor()
        {
            return new Cursor(System.Windows.Application.GetResourceStream(new Uri(CURSOR_PATH, UriKind.RelativeOrAbsolute)).Stream);
        }

        /// <summary>
        /// Runs while a drag started from the export icon is in progress.
        /// </summary>
        private void _dragDropIcon_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Mouse.SetCursor(_customCursor);
            // Without this, WPF would replace the custom cursor with its default drag-and-drop
            // cursors on every feedback event.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        /// <summary>
        /// Change the Cursor
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">MouseButtonEvent</param>
        private void Image_Export_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Mouse.SetCursor(_customCursor);
            }
            else
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Releases the custom cursor when the control is unloaded
        /// </summary>
        /// <param name="sender">Object that fired event</param>
        /// <param name="e">Event argument</param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Releases the cursor's native handle. The cursor is recreated if the control is
            // loaded again.
            if (_customCursor != null)
            {
                _customCursor.Dispose();
                _customCursor = null;
            }
        }

        /// <summary>
        /// Gets Drag and Drop Icon
        /// </summary>
        public Image DragDropIcon
        {
            // Exposes the export icon so that callers can attach their own drag handling to it.
            get {return this._dragDropIcon;}
        }
    }
}
