using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for WidgetToolbarTA.xaml
    /// </summary>
    public partial class WidgetToolbarTA : UserControl
    {
        #region Fields

        private const string CURSOR_PATH = @"/Talrotro.OfficeTools.WPF.Controls;component/Images/excel_drag_cursor.cur";
        /// <summary>
        /// Created in the constructor, disposed on Unloaded and created again on the next Loaded.
        /// </summary>
        private Cursor _customCursor;
        #endregion

        #region Constructors

        public WidgetToolbarTA()
        {
            InitializeComponent();
            _customCursor = GenerateCustomCursor();  //load the custom cursor
            Loaded += (s, args) => { if (_customCursor == null) _customCursor = GenerateCustomCursor(); };
            //event handlers for export widget
            _dragDropIcon.MouseLeftButtonDown += Image_Export_Clicked;
        }

        private Cursor GenerateCustomCursor() //custom cursor definition in case a special one needs to be used in another place
        {
            // The cursor is resolved as a pack resource inside this assembly and read from the
            // stream at construction.
            return new Cursor(Application.GetResourceStream(new Uri(CURSOR_PATH, UriKind.RelativeOrAbsolute)).Stream);
        }

        /// <summary>
        /// GiveFeedback fires repeatedly while a drag started from the icon is in progress. Setting
        /// UseDefaultCursors to false and marking the event handled stops WPF from swapping in its
        /// standard drag cursors.
        /// </summary>
        private void _dragDropIcon_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e) //sets the custom cursor
        {
            Mouse.SetCursor(_customCursor);
            e.UseDefaultCursors = false;
            e.Handled = true;
            
        }

        //Delegate definition for Export handlers
        public delegate void OnExportClickedRequiredHandler(object sender, EventArgs e);

        /// <summary>
        /// Runs on mouse-down on the export icon, before any drag starts, so the custom cursor
        /// shows from the moment of the press.
        /// </summary>
        private void Image_Export_Clicked(object sender, MouseButtonEventArgs e) //sets the custom cursor for drag and drop for Export button press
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

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_customCursor != null)
            {
                _customCursor.Dispose(); //release the custom cursor resource if made
                _customCursor = null;
            }
        }

        /// <summary>
        /// A caller starting DoDragDrop must use this element as the drag source for the custom
        /// cursor to apply, because PreviewGiveFeedback is wired only on this image.
        /// </summary>
        public Image DragDropIcon
        {
            get
            {
                return _dragDropIcon;
            }
        }
        #endregion
    }
}
