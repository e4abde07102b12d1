/*
 * Holds the state behind an auto-complete search box as bindable properties: the typed text, a
 * placeholder text, the selected item, drop-down visibility, and an error flag with its tooltip
 * message. Every setter stores its value and then raises PropertyChanged with the property's name,
 * even when the value is unchanged, so bound views refresh on each assignment. Setting
 * IsInitialized to true acts as a reset: it writes the placeholder back into InputText, clears the
 * selection and closes the drop-down.
 */
using System;
using System.ComponentModel;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public class AutoCompleteSearchModel : INotifyPropertyChanged
    {
        #region Fields
        
        private string _toolTipErrorMsg = null;
        private string _defaultText  = null;
        private string _inputText    = null;

        private bool _hasInputError  = false;
        private bool _isDropDownOpen = false;
        private bool _isInitialized  = false;

        object _selectedItem = null;
        #endregion

        #region Constructors
        public AutoCompleteSearchModel()
        {
            // Assigned through the field, so no DefaultText notification is raised. The InputText
            // assignment must come after it so that the box starts out showing the placeholder and
            // not null.
            _defaultText = "Type in Ticker or issuer name.";
            InputText = DefaultText;
        }
        #endregion

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        public string ToolTipErrorMsg
        {
            get { return _toolTipErrorMsg; }
            set
            {
                _toolTipErrorMsg = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ToolTipErrorMsg"));
            }
        }

        public bool HasInputError
        {
            get { return _hasInputError; }
            set
            {
                _hasInputError = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("HasInputError"));
            }
        }

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsDropDownOpen"));
            }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
            set
            {
                _isInitialized = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsInitialized"));
                // Only a true value resets. Its notifications fire in this order: IsInitialized,
                // then InputText, SelectedItem and IsDropDownOpen, each through its own setter.
                // Setting false only stores the flag.
                if (value)
                {
                    InputText = DefaultText;
                    SelectedItem = null;
                    IsDropDownOpen = false;
                }
            }
        }

        public string DefaultText
        {
            get { return _defaultText; }
            set
            {
                // Changing the placeholder does not touch InputText, so the new text appears only
                // after the next reset through IsInitialized.
                _defaultText = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DefaultText"));
            }
        }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedItem"));
            }
        }

        public string InputText
        {
            get { return _inputText; }
            set
            {
                _inputText = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("InputText"));
            }
        }

        #endregion
    }
}
