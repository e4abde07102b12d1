/*
 * Hosts the IntelliClone preferences control. A cookie from the host becomes a
 * SmartClientHostAdapter, which is handed to a new view model set as the DataContext. Five numeric
 * text boxes each call one shared check on key release, and that check turns WPF validation errors
 * into IsApplyButtonEnabled. Loading the control sends an Open metering event and moves focus to
 * the preserve-links check box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Talrotro.OfficeTools.IntelliClone.ViewModels;
using Talrotro.Util.ServiceAdapters;

namespace Talrotro.OfficeTools.IntelliClone.Views
{
    /// <summary>
    /// Interaction logic for IntelliClonePreferencesView.xaml
    /// </summary>
    public partial class IntelliClonePreferencesView : UserControl
    {
        // Members
        private readonly SmartClientHostAdapter _smartClientHostAdapter;

        /// <summary>
        /// Equivalent to calling the cookie constructor, with the result returned as a UIElement.
        /// </summary>
        public static UIElement CreateRootElement(object cookie)
        {
            return new IntelliClonePreferencesView(cookie);
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the named controls exist before
        /// the view model is attached.
        /// </summary>
        public IntelliClonePreferencesView(object cookie) : this()
        {
            this._smartClientHostAdapter = new SmartClientHostAdapter(cookie);
            DataContext = new IntelliClonePreferencesViewModel(_smartClientHostAdapter);
        }

        /// <summary>
        /// This constructor sets no DataContext. ViewModel must be assigned before
        /// UpdatePreferences or any key handler runs, since both cast and use it.
        /// </summary>
        public IntelliClonePreferencesView() 
        {
            InitializeComponent();
        }
        public string Title
        {
            get { return "Intelli Clone"; }
        }

        public IntelliClonePreferencesViewModel ViewModel
        {
            get
            {
                return ((IntelliClonePreferencesViewModel)DataContext);
            }
            set
            {
                DataContext = value;
            }
        }

        public void UpdatePreferences()
        {
            ViewModel.UpdatePreferences();
        }
        /// <summary>
        /// With UpdateSourceTrigger=PropertyChanged, validation runs on each text change, before
        /// the key is released. Apply stays enabled only while no box shows a validation error.
        /// </summary>
        private void textBoxMaxBlanks_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateApplyButton();
        }

        private void UpdateApplyButton()
        {
            // If any one box has an error, for example the text "abc", the OR is true and Apply is
            // disabled; all five boxes must be clear to enable it.
            ViewModel.IsApplyButtonEnabled = !(Validation.GetHasError(textBoxMaxBlanks)
                || Validation.GetHasError(textBoxCloneDownShiftRows) || Validation.GetHasError(textBoxCloneDownShiftColumns)
                || Validation.GetHasError(textBoxCloneRightShiftRows) || Validation.GetHasError(textBoxCloneRightShiftColumns));
        }

        private void textBoxCloneDownShiftRows_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateApplyButton();
        }

        private void textBoxCloneDownShiftColumns_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateApplyButton();
        }
        private void textBoxCloneRightShiftRows_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateApplyButton();
        }

        private void textBoxCloneRightShiftColumns_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateApplyButton();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Util.MeteringUtil.SendMeteringTail(Util.MeteringUtil.MeteringAction.Open);
            // The control takes focus first, then the check box, which ends up holding keyboard
            // focus.
            Focus();
            checkBoxPreserveLinks.Focus();
        }
    }
}
