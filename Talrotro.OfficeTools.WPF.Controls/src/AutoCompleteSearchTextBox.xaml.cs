/*
 * A search box control that shows a popup list of TopicItem entries under a text box and raises
 * TopicSelected with the entry the user picks. An entry can be picked by keyboard or by clicking,
 * and it can also be dragged out. The host pushes results through DropDownItems, which opens the
 * popup, and the popup's open event sends focus back to the text box so typing can continue. A
 * Down key in the text box moves focus into the list, and the key-up handlers wired by
 * SetKeyboardNavigationLogic confirm with Enter or Tab or cancel with Escape. An
 * ICommaSeparatedInput object decides when the placeholder text is restored or cleared and how a
 * chosen key is merged into the typed text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Talrotro.OfficeTools.WPF.Controls.Utils;
using Talrotro.Util;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace Talrotro.OfficeTools.WPF.Controls
{
    #region TopicItem Class

    /// <summary>
    /// Holds one dropdown entry; its values are fixed at construction, and ToString returns Key, so
    /// a list without an item template shows the key text.
    /// </summary>
    public class TopicItem
    {
        public TopicItem(string key, string description, string runstring)
        {
            _key = key;
            _description = description;
            _runstring = runstring;
        }

        #region Properties

        public string Key
        {
            get
            {
                return _key;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        private string _key;
        private string _description;
        private string _runstring;
        public override string ToString()
        {
            return _key;
        }

        public string RunString
        {
            get { return _runstring; }
        }

        #endregion

    }
    #endregion

    /// <summary>
    /// Interaction logic for AutoCompleteSearchTextBox.xaml
    /// </summary>
    public partial class AutoCompleteSearchTextBox : UserControl
    {
        // Default Text Value for AutoCompleteSearchTextBox
        private const string DEFAULT_VALUE = "Type in Ticker or issuer name.";

        /// <summary>
        /// Raised after Enter, Tab or a mouse-up confirms an entry; by then the popup is closed and
        /// the text box already holds the merged text, so handlers can read it.
        /// </summary>
        public event TopicSelectedHandler TopicSelected;

        public delegate void TopicSelectedHandler(object sender, TopicSelectedEventArg e);


        #region Fields

        /// <summary>
        /// This is to identify if the selection coming first time or not, because the popup is using the selection to perform the text update.
        /// When popup using selection to update the text for first time, SPACE will send ADD serviceware from Terminal2.0, which is not true functionality.
        /// </summary>
        private bool _isFirstSelectionCall = false;
        /// <summary>
        /// Armed by a mouse press in the list while no element holds mouse capture, and cleared
        /// once a mouse move sees the left button released; only while it is true can a mouse move
        /// start a drag.
        /// </summary>
        private bool _isDragging = false;
        #endregion

        #region Custom Dependency Property
        // Dependency Property for DefaultText

        private static DependencyProperty DefaultTextProperty = DependencyProperty.RegisterAttached("DefaultText", typeof(string), typeof(AutoCompleteSearchTextBox),
                                                                                           new PropertyMetadata(DEFAULT_VALUE, new PropertyChangedCallback(OnDefaultTextPropertyChanged)));


        /// <summary>
        /// The getter gives null when the stored value is null and otherwise its string form;
        /// setting a non-null value goes through OnDefaultTextPropertyChanged, which overwrites the
        /// text box contents.
        /// </summary>
        public string DefaultText
        {
            get
            {

                object defaultTextVal = this.GetValue(DefaultTextProperty);
                return defaultTextVal == null ? null : defaultTextVal.ToString();
            }
            set
            {
                this.SetValue(DefaultTextProperty, value);

            }
        }
        #endregion

        /// <summary>
        /// Used until a host supplies another object through CommaSeparatedInput; every placeholder
        /// decision and every text merge below asks this object.
        /// </summary>
        private ICommaSeparatedInput _underlying = new SingleInput();

        /// <summary>
        /// Order matters: InitializeComponent creates the named parts, SetPopupControl needs the
        /// text box and popup to exist, and Reset then shows the placeholder unless the input
        /// object says not to.
        /// </summary>
        public AutoCompleteSearchTextBox()
        {
            InitializeComponent();
            SetPopupControl();
            Reset();
        }

        private void SetPopupControl()
        {
            _popupDropDown.PlacementTarget = _textBoxSearch;
            // The popup is anchored to an empty rectangle at the text box's top-left corner, so
            // Bottom placement alone would cover the box; the vertical offset set in DropDownItems
            // pushes it below.
            _popupDropDown.PlacementRectangle = new Rect(0, 0, 0, 0);
            _popupDropDown.AllowsTransparency = true;
            // The Fade animation only takes effect on a popup that allows transparency, which the
            // line above enables.
            _popupDropDown.PopupAnimation = PopupAnimation.Fade;
            _popupDropDown.Placement = PlacementMode.Bottom;
            _popupDropDown.OnPopupOpend += new NonTopMostPopup.OnPopupOpendHandler(_popupDropDown_OnPopupOpend);
        }

        /// <summary>
        /// Does nothing on an empty list. The flag is set before focus moves into the list, so the
        /// key-up of the Down key that called this reaches the list and is swallowed. Without it,
        /// the out-of-proc handler would move the selection straight from index 0 to index 1.
        /// </summary>
        private void SelectFirstItem()
        {
            if (_listViewTopics.Items.Count > 0)
            {
                _isFirstSelectionCall = true;

                _listViewTopics.SelectedIndex = 0;

                _listViewTopics.Focus();
            }
        }

        /// <summary>
        /// Fires only when a handler is attached; the argument wraps the entry just confirmed.
        /// </summary>
        private void OnTopicSelected(TopicItem securityItem)
        {
            if (TopicSelected != null)
                TopicSelected(this, new TopicSelectedEventArg(securityItem));
        }


        /// <summary>
        /// Focus the item from search list
        /// </summary>
        /// <param name="listView"></param>
        private static void FocusSelectedItem(ListView listView)
        {
            // Focuses and scrolls to the container of the selected index; if no container exists
            // for that index, nothing happens.
            Action action = () =>
            {
                ListViewItem listViewItem =
                    listView.ItemContainerGenerator.ContainerFromIndex(listView.SelectedIndex) as ListViewItem;
                if (listViewItem != null)
                {
                    listViewItem.Focus();
                    listViewItem.BringIntoView();
                }
            };
            // An index of -1 means nothing is selected. When containers are not generated yet, the
            // focus step waits for the generator's StatusChanged event.
            if (listView.SelectedIndex >= 0)
            {
                if (listView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                {
                    action();
                }
                else
                {
                    listView.ItemContainerGenerator.StatusChanged += (sender, e) => { action(); };
                }
            }
        }


        /// <summary>
        /// Set TextBox to Default value
        /// </summary>
        public void Reset()
        {
            // The reset is skipped when the input object says not to, or when the text already
            // equals DefaultText, so calling it twice leaves the selection and the popup alone the
            // second time.
            if (!_underlying.DoNotResetToDefaultText())
            {
                if (_textBoxSearch.Text != DefaultText)
                {
                    _textBoxSearch.Text = DefaultText;
                    // A gray foreground marks placeholder text; the focus and key handlers switch
                    // it to WindowTextBrush once the user starts typing.
                    _textBoxSearch.Foreground = SystemColors.GrayTextBrush;

                    _listViewTopics.SelectedItem = null;

                    // And close the popup
                    _popupDropDown.IsOpen = false;
                }
            }

        }

        /// <summary>
        /// To reset popup control while any toggle button in addin is clicked.
        /// </summary>
        public void ResetUI()
        {
            // Only closes the popup; the text and the list selection are kept.
            if (_popupDropDown.IsOpen)
                _popupDropDown.IsOpen = false;
        }

        /// <summary>
        /// To enable listview key pad access on out of proc control actions while using this as terminal control
        /// </summary>
        /// <param name="navigationTaskpaneMode"></param>
        public void SetKeyboardNavigationLogic(NavigationTaskpaneMode? navigationTaskpaneMode)
        {
            // InProc wires the wrap-around key-down handler plus the InProc key-up handler. Any
            // other value, including null, wires only the OutProc key-up handler, which moves the
            // selection itself. Each handler is removed before it is added, so repeated calls
            // leave it attached once.
            if (navigationTaskpaneMode == NavigationTaskpaneMode.InProc)
            {
                _listViewTopics.PreviewKeyUp -= new KeyEventHandler(this._listViewTopics_PreviewKeyUp_InProc);
                _listViewTopics.PreviewKeyDown -= new KeyEventHandler(this._listViewTopics_PreviewKeyDown);
                _listViewTopics.PreviewKeyUp += new KeyEventHandler(this._listViewTopics_PreviewKeyUp_InProc);
                _listViewTopics.PreviewKeyDown += new KeyEventHandler(this._listViewTopics_PreviewKeyDown);
            }
            else
            {
                _listViewTopics.PreviewKeyUp -= new KeyEventHandler(this._listViewTopics_PreviewKeyUp_OutProc);
                _listViewTopics.PreviewKeyUp += new KeyEventHandler(this._listViewTopics_PreviewKeyUp_OutProc);
            }
        }

        #region Public Interfaces


        public List<TopicItem> DropDownItems
        {
            get
            {

                // Returns null until a list has been assigned.
                return (List<TopicItem>)_listViewTopics.ItemsSource;
            }
            set
            {
                // Null or empty lists are ignored: the previous items stay and an open popup stays
                // open.
                if (value != null && value.Count > 0)
                {
                    _listViewTopics.ItemsSource = value;

                    // Instead of using position info passed in, popup using automatic PlaceMent positioning, Just need to set the Offset 
                    if (!_popupDropDown.IsOpen)
                    {
                        // Example: a 20-pixel-high text box gives an offset of 22, so the popup's
                        // top sits 2 pixels below the box's lower edge; the offset is only set
                        // when the popup opens.
                        _popupDropDown.VerticalOffset = _textBoxSearch.ActualHeight + 2;
                        _popupDropDown.IsOpen = true;
                    }
                }
            }
        }

        public TopicItem SelectedTopic
        {
            get
            {
                // Null when no entry is selected.
                return (TopicItem)_listViewTopics.SelectedItem;
            }
        }

        /// <summary>
        /// Exposes the inner text box so a host can read the merged text or attach its own
        /// handlers.
        /// </summary>
        public TextBox InputTextBox
        {
            get
            {
                return _textBoxSearch;
            }
        }

        public Popup DropDownList
        {
            get
            {
                return _popupDropDown;
            }
        }

        /// <summary>
        /// Write-only; a new object affects later focus, reset and merge decisions but leaves the
        /// current text unchanged.
        /// </summary>
        public ICommaSeparatedInput CommaSeparatedInput
        {
            set
            {
                _underlying = value;
            }
        }

        #endregion

        #region ListView controls Keyboard Event Handlers
        /// <summary>
        /// Wraps the selection at both ends, for example with 5 items Down on index 4 goes to 0 and
        /// Up on index 0 goes to 4. Setting Handled stops the list's own navigation from moving
        /// again, and all other positions fall through to the default key handling.
        /// </summary>
        private void _listViewTopics_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Down))
            {
                if (_listViewTopics.SelectedIndex == _listViewTopics.Items.Count - 1)
                {
                    _listViewTopics.SelectedIndex = 0;
                    e.Handled = true;
                }
            }
            if (e.Key.Equals(Key.Up))
            {
                if (_listViewTopics.SelectedIndex == 0)
                {
                    _listViewTopics.SelectedIndex = _listViewTopics.Items.Count - 1;
                    e.Handled = true;
                }
            }
        }

        private void _listViewTopics_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Makes command-bound controls re-check CanExecute for the new selection, then gives
            // the selected container keyboard focus so arrow keys continue from it.
            CommandManager.InvalidateRequerySuggested();
            FocusSelectedItem(_listViewTopics);


        }

        #endregion


        #region Custom Dependency Event


        // OnTextChanged Event
        private static void OnDefaultTextPropertyChanged(DependencyObject target,
                                DependencyPropertyChangedEventArgs e)
        {

            // Only non-null values are copied into the text box, replacing whatever was typed; the
            // foreground colour is not changed here.
            if (e.NewValue != null)
            {
                // OnTextChanged Code
                ((AutoCompleteSearchTextBox)target)._textBoxSearch.Text = e.NewValue.ToString();
            }
        }

        #endregion


        #region Control Events

        /// <summary>
        /// The text is saved and written back because focusing the box raises GotFocus, which
        /// clears it unless the input object forbids that. The caret then goes to the end, so
        /// typing carries on where it stopped.
        /// </summary>
        void _popupDropDown_OnPopupOpend(object sender, EventArgs e)
        {
            //Refocus to the text box and put caret position to the end of the input if popup is opened
            string s = _textBoxSearch.Text;
            _textBoxSearch.Focus();
            _textBoxSearch.Text = s;
            _textBoxSearch.SelectionStart = _textBoxSearch.Text.Length;
        }
        private void _textBoxSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // When the input object allows it and the popup is closed, focus loss puts the
            // placeholder back in gray; a null DefaultText leaves the typed text in place.
            if (!_underlying.DoNotRevertOffFocus())
            {


                // Don't "revert" the default text if we are selecting an item from dropdown
                if (!_popupDropDown.IsOpen)
                {
                    if (DefaultText != null)
                    {
                        _textBoxSearch.Text = DefaultText;
                        _textBoxSearch.Foreground = SystemColors.GrayTextBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the text on every focus gain unless the input object says otherwise, which is why
        /// the popup-open handler saves and restores the text around its Focus call.
        /// </summary>
        private void _textBoxSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!_underlying.DoNotClearOnFocus())
            {
                _textBoxSearch.Text = string.Empty;
                _textBoxSearch.Foreground = SystemColors.WindowTextBrush;
            }
        }

        /// <summary>
        /// The first key-up after SelectFirstItem only clears the flag. Escape closes the popup,
        /// refocuses the box and resets it to the placeholder. Enter or Tab with a selection closes
        /// the popup, merges the entry's Key into the text and raises TopicSelected. Up and Down
        /// here rely on the list's own navigation plus the wrap in the key-down handler.
        /// </summary>
        private void _listViewTopics_PreviewKeyUp_InProc(object sender, KeyEventArgs e)
        {
            if (_isFirstSelectionCall)
            {
                _isFirstSelectionCall = false;
            }
            else
            {
                if (e.Key == Key.Escape)
                {
                    _popupDropDown.IsOpen = false;
                    this._textBoxSearch.Focus();
                    Reset();
                }

                if ((e.Key == Key.Enter || e.Key == Key.Tab) && _listViewTopics.SelectedItem != null)
                {
                    var selectedTicker = _listViewTopics.SelectedItem as TopicItem;
                    _popupDropDown.IsOpen = false;
                    _textBoxSearch.Text = _underlying.AppendToLastComma(_textBoxSearch.Text, selectedTicker.Key);
                    OnTopicSelected(selectedTicker);
                }


            }
        }

        /// <summary>
        /// Has the same flag, Escape and Enter/Tab handling as the InProc handler, but moves the
        /// selection itself on key-up with wrap-around. Example: with 3 items, index 2 plus Down
        /// gives 0, index 0 plus Up gives 2, and index -1 plus Down gives 0.
        /// </summary>
        private void _listViewTopics_PreviewKeyUp_OutProc(object sender, KeyEventArgs e)
        {
            if (_isFirstSelectionCall)
            {
                _isFirstSelectionCall = false;
            }
            else
            {
                if (e.Key == Key.Escape)
                {
                    _popupDropDown.IsOpen = false;
                    _textBoxSearch.Focus();
                    Reset();
                }

                if (e.Key == Key.Down)
                {
                    if (_listViewTopics.SelectedIndex == _listViewTopics.Items.Count - 1)
                    {
                        _listViewTopics.SelectedIndex = 0;
                    }
                    else
                    {
                        _listViewTopics.SelectedIndex = _listViewTopics.SelectedIndex + 1;
                    }
                }

                if (e.Key == Key.Up)
                {
                    if (_listViewTopics.SelectedIndex == 0)
                    {
                        _listViewTopics.SelectedIndex = _listViewTopics.Items.Count - 1;
                    }
                    else
                    {
                        _listViewTopics.SelectedIndex = _listViewTopics.SelectedIndex - 1;
                    }
                }
                if ((e.Key == Key.Enter || e.Key == Key.Tab) && _listViewTopics.SelectedItem != null)
                {
                    var selectedTicker = _listViewTopics.SelectedItem as TopicItem;
                    _popupDropDown.IsOpen = false;
                    _textBoxSearch.Text = _underlying.AppendToLastComma(_textBoxSearch.Text, selectedTicker.Key);
                    OnTopicSelected(selectedTicker);
                }
            }
        }

        private void _textBoxSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the offline check is true, every key press in the box logs a warning and shows
            // the message box, and nothing else runs; the key is not marked handled.
            if (Talrotro.Util.Utilities.IsTerminalOffline())
            {
                LoggerFacade.SafeWrite(TraceLevel.Warning, "The Talrotro terminal is offline.", null);
                MessageBox.Show("Talrotro data is not available" + "\r\n" + "Please login if you are currently logged off your Talrotro Terminal.",
                                "Talrotro data is not available");
            }
            else
            {
                // On the first key over the placeholder, the text is cleared unless the input
                // object keeps it, and the foreground switches to the normal text colour.
                if (_textBoxSearch.Text == DefaultText)
                {
                    if (!_underlying.DoNotClearOnFocus())
                        this._textBoxSearch.Text = string.Empty;
                    _textBoxSearch.Foreground = SystemColors.WindowTextBrush;
                }

                // Logic only applicable for DOWN, as we have existing logic for UP and Enter
                if (e.Key == Key.Down)
                {
                    // Moves focus into the list with the first entry selected; see SelectFirstItem
                    // for how its key-up is swallowed.
                    SelectFirstItem();
                }
            }
        }

        private void _textBoxSearch_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs the same offline check for a left click. When online and the box shows the
            // placeholder, the text is cleared per the input object, but the foreground stays gray
            // until a key press changes it.
            if (Talrotro.Util.Utilities.IsTerminalOffline())
            {
                LoggerFacade.SafeWrite(TraceLevel.Warning, "The Talrotro terminal is offline.", null);
                MessageBox.Show("Talrotro data is not available" + "\r\n" + "Please login if you are currently logged off your Talrotro Terminal.",
                                "Talrotro data is not available");
            }
            else
            {
                if (_textBoxSearch.Text == DefaultText)
                {
                    if (!_underlying.DoNotClearOnFocus())
                        _textBoxSearch.Text = string.Empty;
                    _textBoxSearch.Foreground = SystemColors.GrayTextBrush;
                }
            }
        }

        #endregion

        #region ListView Drag & Drop Event Handlers

        /// <summary>
        /// Brings the popup above other windows and arms dragging only when no element currently
        /// holds mouse capture.
        /// </summary>
        private void _listViewTopics_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Bring dropdown to the front when interact with the result list
            _popupDropDown.BringToFront();
            //Garantee mouse not been captured
            if (Mouse.Captured == null)
            {
                _isDragging = true;
            }
        }

        private void _listViewTopics_LostFocus(object sender, RoutedEventArgs e)
        {
            //Send dropdown to back when leave the result list
            _popupDropDown.SendToBack();
        }

        private void _listViewTopics_MouseMove(object sender, MouseEventArgs e)
        {
            // Drag logic
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed && _listViewTopics.SelectedItem != null)
            {
                // Capture the mouse so we know when it is released
                if (Mouse.Captured == null)
                {
                    // Capturing this control's subtree keeps mouse events routed here until the
                    // button is released.
                    Mouse.Capture(this, CaptureMode.SubTree);
                }

                // Start the drag and drop operation
                DragDrop.DoDragDrop(this, (_listViewTopics.SelectedItem as TopicItem).Key, DragDropEffects.Copy);
            }
            else if (e.LeftButton != MouseButtonState.Pressed)
            {
                // stop dragging
                _isDragging = false;
            }

            // Selection logic
            ListViewItem listViewItem = VisualTreeHelperMethods.GetVisualParent<ListViewItem>(e.OriginalSource as DependencyObject);
            if (listViewItem != null)
            {
                _listViewTopics.SelectedItems.Clear();
                listViewItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Any button release over the list with a selection confirms that entry just like Enter:
        /// the popup closes, the Key is merged into the text and TopicSelected fires.
        /// </summary>
        private void _listViewTopics_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_listViewTopics.SelectedItem != null)
            {
                var selectedTicker = (TopicItem)_listViewTopics.SelectedItem;
                _popupDropDown.IsOpen = false;
                _textBoxSearch.Text = _underlying.AppendToLastComma(_textBoxSearch.Text, selectedTicker.Key);
                OnTopicSelected(selectedTicker);
            }
        }

        private void _listViewTopics_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hand cursor shows only while the pointer is over the list, and MouseLeave
            // restores the arrow.
            _listViewTopics.Cursor = Cursors.Hand;
        }

        private void _listViewTopics_MouseLeave(object sender, MouseEventArgs e)
        {
            _listViewTopics.Cursor = Cursors.Arrow;
        }
        #endregion

    }
}
