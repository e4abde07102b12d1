/*
 * Backs the IntelliClone preferences dialog. On construction it copies eleven stored IntelliClone
 * preferences from the shared PreferencesManager into change-notifying properties, and exposes
 * five commands for the view. Each command first sends a metering event and then acts: Apply
 * writes the same eleven values back, saves and closes, and Cancel only closes. Transpose,
 * PasteRight and PasteDown save and close in the same way, then ask the host adapter to run a
 * named macro. The host adapter passed in is the only link to the surrounding window; when it is
 * null, closing and macros are skipped but saving still happens.
 */
using System.Windows.Threading;
using System.Windows.Controls;
using Talrotro.OfficeTools.Infrastructure.Common.Types;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.Util.ServiceAdapters;
using System.Globalization;

namespace Talrotro.OfficeTools.IntelliClone.ViewModels
{
    /// <summary>
    /// Validation rules for IntelliClone numeric inputs
    /// </summary>
    public class PositiveIntegerRule : ValidationRule
    {
        /// <summary>
        /// Accepts whole numbers of 0 or more, parsed with the process's current culture. For
        /// example, "5" and "0" pass, while "-3" and "2.5" fail.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // TryParse fails for empty text, text with a decimal point, and numbers outside the
            // int range such as "3000000000"; each of these is reported as an illegal character.
            int val;
            if (!int.TryParse(value.ToString(), out val))
            {
                return new ValidationResult(false, "Illegal character.");
            }

            // The bound is inclusive, so zero passes; "-1" parses but lands in the error branch.
            if (val >= 0)
            {
                return new ValidationResult(true, null);
            }
            else
            {
                return new ValidationResult(false, "Must be an number > or = 0.");
            }
        }
    }

    /// <summary>
    /// Validation rules for IntelliClone numeric inputs
    /// </summary>
    public class IntegerRule : ValidationRule
    {
        /// <summary>
        /// Accepts any text that parses as an int, negatives included: "-3" passes, while "2.5" and
        /// "" fail. The cultureInfo argument is ignored, and parsing uses the current culture.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int val;
            if (!int.TryParse(value.ToString(), out val))
            {
                return new ValidationResult(false, "Illegal character.");
            }

            return new ValidationResult(true, null);
        }
    }

    public class IntelliClonePreferencesViewModel : NotifyPropertyChangedBase
    {
        // Commands
        DelegateCommand _applyCommand;
        DelegateCommand _cancelCommand;
        DelegateCommand _transposeCommand;
        DelegateCommand _pasteDownCommand;
        DelegateCommand _pasteRightCommand;

        // Members
        private SmartClientHostAdapter _smartClientHostAdapter;
        private PositiveIntegerRule _positiveIntegerRule = new PositiveIntegerRule();
        private IntegerRule _integerRule = new IntegerRule();

        private Talrotro.OfficeTools.Infrastructure.Preferences.Preferences.CopyReferencingEnum _copyReferencing;
        private int _skipMaxBlanks;
        private bool _preserveLinks;
        private bool _preserveValues;
        private int _cloneDownShiftRows;
        private int _cloneDownShiftColumns;
        private int _cloneRightShiftRows;
        private int _cloneRightShiftColumns;
        private bool _useSelectedRangeAsTarget;
        private bool _autoShiftRange;
        private bool _expanderTransposeExpanded;
        private bool _expanderPasteSpecialExpanded;

        // Prevent a parameterless Constructor
        private IntelliClonePreferencesViewModel() { }

        /// <summary>
        /// The adapter may be null; the view model still loads and saves preferences, but Close and
        /// the macro calls then do nothing. Initialize runs before any command is created.
        /// </summary>
        public IntelliClonePreferencesViewModel(SmartClientHostAdapter smartClientHostAdapter)
        {
            _smartClientHostAdapter = smartClientHostAdapter;

            Initialize();

            // Command implementations

            _applyCommand = new DelegateCommand(p =>
            {
                Util.MeteringUtil.SendMeteringTail(Util.MeteringUtil.MeteringAction.OK);
                // UpdatePreferences both saves and closes, so Apply needs no separate Close call.
                UpdatePreferences();
            },
            p => true
            );
            _cancelCommand = new DelegateCommand(p =>
            {
                Util.MeteringUtil.SendMeteringTail(Util.MeteringUtil.MeteringAction.Cancel);
                // Cancel closes without writing anything back, so the stored preferences keep the
                // values that were loaded and the edits are dropped.
                Close();
            },
            p => true
            );
            _transposeCommand = new DelegateCommand(p =>
            {
                Util.MeteringUtil.SendMeteringTail(Util.MeteringUtil.MeteringAction.Transpose);
                Transpose();
            },
            p => true
            );
            _pasteRightCommand = new DelegateCommand(p =>
            {
                Util.MeteringUtil.SendMeteringTail(Util.MeteringUtil.MeteringAction.PasteRight);
                PasteRight();
            },
            p => true
            );
            _pasteDownCommand = new DelegateCommand(p =>
            {
                Util.MeteringUtil.SendMeteringTail(Util.MeteringUtil.MeteringAction.PasteDown);
                PasteDown();
            },
            p => true
            );
        }
        /// <summary>
        /// Because this method is virtual and called from the constructor, an override in a derived
        /// class runs before that class's own constructor body. Values go through the setters, so a
        /// loaded value equal to the field default (0 or false) raises no PropertyChanged.
        /// </summary>
        protected virtual void Initialize()
        {
            IntelliClonePreferences prefs = PreferencesManager.Instance.Preferences.IntelliClonePreferences;
            this.CopyReferencing = prefs.CopyReferencing;
            this.SkipMaxBlanks = prefs.SkipMaxBlanks;
            this.PreserveValues = prefs.PreserveValues;
            this.CloneDownShiftRows = prefs.CloneDownShiftRows;
            this.CloneDownShiftColumns = prefs.CloneDownShiftColumns;
            this.CloneRightShiftRows = prefs.CloneRightShiftRows;
            this.CloneRightShiftColumns = prefs.CloneRightShiftColumns;
            this.PreserveLinks = prefs.PreserveLinks;
            this.AutoShiftRange = prefs.AutoShiftRange;
            this.ExpanderPasteSpecialExpanded = prefs.ExpanderPasteSpecialExpanded;
            this.ExpanderTransposeExpanded = prefs.ExpanderTransposeExpanded;
        }
        public DelegateCommand ApplyCommand
        {
            get { return _applyCommand; }
        }

        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public DelegateCommand TransposeCommand
        {
            get { return _transposeCommand; }
        }

        public DelegateCommand PasteRightCommand
        {
            get { return _pasteRightCommand; }
        }

        public DelegateCommand PasteDownCommand
        {
            get { return _pasteDownCommand; }
        }

        public Preferences.CopyReferencingEnum CopyReferencing
        {
            get { return _copyReferencing; }
            set
            {
                // Equal values return early here and in every setter below, so PropertyChanged
                // fires only on an actual change.
                if (_copyReferencing == value)
                {
                    return;
                }
                _copyReferencing = value;
                OnPropertyChanged(nameof(CopyReferencing));
            }
        }

        public int SkipMaxBlanks
        {
            get { return _skipMaxBlanks; }
            set
            {
                if (_skipMaxBlanks == value)
                {
                    return;
                }
                _skipMaxBlanks = value;
                OnPropertyChanged(nameof(SkipMaxBlanks));
            }
        }

        public bool PreserveLinks
        {
            get { return _preserveLinks; }
            set
            {
                if (_preserveLinks == value)
                {
                    return;
                }
                _preserveLinks = value;
                OnPropertyChanged(nameof(PreserveLinks));
            }
        }

        public bool PreserveValues
        {
             get { return _preserveValues; }
             set
             {
                 if (_preserveValues == value)
                 {
                     return;
                 }
                 _preserveValues = value;
                 OnPropertyChanged(nameof(PreserveValues));
             }
        }

        public int CloneDownShiftRows
        {
            get { return _cloneDownShiftRows; }
            set
            {
                if (_cloneDownShiftRows == value)
                {
                    return;
                }
                _cloneDownShiftRows = value;
                OnPropertyChanged(nameof(CloneDownShiftRows));
            }
        }

        public int CloneDownShiftColumns
        {
            get { return _cloneDownShiftColumns; }
            set
            {
                if (_cloneDownShiftColumns == value)
                {
                    return;
                }
                _cloneDownShiftColumns = value;
                OnPropertyChanged(nameof(CloneDownShiftColumns));
            }
        }

        public int CloneRightShiftRows
        {
            get { return _cloneRightShiftRows; }
            set
            {
                if (_cloneRightShiftRows == value)
                {
                    return;
                }
                _cloneRightShiftRows = value;
                OnPropertyChanged(nameof(CloneRightShiftRows));
            }
        }

        public int CloneRightShiftColumns
        {
            get { return _cloneRightShiftColumns; }
            set
            {
                if (_cloneRightShiftColumns == value)
                {
                    return;
                }
                _cloneRightShiftColumns = value;
                OnPropertyChanged(nameof(CloneRightShiftColumns));
            }
        }

        public bool UseSelectedRangeAsTarget
        {
            get { return _useSelectedRangeAsTarget; }
            set
            {
                if (_useSelectedRangeAsTarget == value)
                {
                    return;
                }
                _useSelectedRangeAsTarget = value;
                OnPropertyChanged(nameof(UseSelectedRangeAsTarget));
                // Also raises a notification under the name NoSelectedTargetOptionsVisible, so any
                // binding on that path re-reads when this flag changes. This flag is neither
                // loaded in Initialize nor saved by UpdatePreferences, so it starts false in each
                // new view model.
                OnPropertyChanged("NoSelectedTargetOptionsVisible");
            }
        }

        /// <summary>
        /// Whether Apply is enabled; the view sets it false while any of its boxes fails
        /// validation.
        /// </summary>
        public bool IsApplyButtonEnabled
        {
            get { return _isApplyButtonEnabled; }
            set 
            {
                if (_isApplyButtonEnabled == value)
                {
                    return;
                }
                _isApplyButtonEnabled = value;
                OnPropertyChanged(nameof(IsApplyButtonEnabled));
            }
        }

        public bool AutoShiftRange
        {
            get { return _autoShiftRange; }
            set
            {
                if (_autoShiftRange == value)
                {
                    return;
                }
                _autoShiftRange = value;
                OnPropertyChanged(nameof(AutoShiftRange));
                // IsShiftRangeEnabled is derived from this field and has no setter logic of its
                // own, so its notification must be raised here. For example, turning
                // AutoShiftRange on makes IsShiftRangeEnabled read false.
                OnPropertyChanged(nameof(IsShiftRangeEnabled));
            }
        }

        public bool IsShiftRangeEnabled
        {
            // The value is computed on each read; the empty private setter stores nothing.
            get { return !_autoShiftRange; }
            private set { }
        }

        public bool ExpanderTransposeExpanded
        {
            get { return _expanderTransposeExpanded; }
            set
            {
                if (_expanderTransposeExpanded == value)
                {
                    return;
                }
                _expanderTransposeExpanded = value;
                OnPropertyChanged(nameof(ExpanderTransposeExpanded));
            }
        }


        public bool ExpanderPasteSpecialExpanded
        {
            get { return _expanderPasteSpecialExpanded; }
            set
            {
                if (_expanderPasteSpecialExpanded == value)
                {
                    return;
                }
                _expanderPasteSpecialExpanded = value;
                OnPropertyChanged(nameof(ExpanderPasteSpecialExpanded));
            }
        }

        /// <summary>
        /// Saves the preferences and closes the window
        /// </summary>
        public virtual void UpdatePreferences()
        {
            // Writes into the same shared preferences object that Initialize read from.
            // SavePreferences runs only after all eleven assignments, so the persisted state
            // includes every value from the dialog.
            IntelliClonePreferences prefs = PreferencesManager.Instance.Preferences.IntelliClonePreferences;

            prefs.CopyReferencing = this.CopyReferencing;
            prefs.SkipMaxBlanks = this.SkipMaxBlanks;
            prefs.PreserveValues = this.PreserveValues;
            prefs.CloneDownShiftRows = this.CloneDownShiftRows;
            prefs.CloneDownShiftColumns = this.CloneDownShiftColumns;
            prefs.CloneRightShiftRows = this.CloneRightShiftRows;
            prefs.CloneRightShiftColumns = this.CloneRightShiftColumns;
            prefs.PreserveLinks = this.PreserveLinks;
            prefs.AutoShiftRange = this.AutoShiftRange;
            prefs.ExpanderPasteSpecialExpanded = this.ExpanderPasteSpecialExpanded;
            prefs.ExpanderTransposeExpanded = this.ExpanderTransposeExpanded;

            PreferencesManager.Instance.SavePreferences();

            // Closing follows the save, so the host is asked to close only after the preferences
            // are written. Transpose and both paste methods close the dialog through this call as
            // well.
            Close();
        }

        /// <summary>
        /// Close the window
        /// </summary>
        public void Close()
        {
            // Without an adapter there is nothing to close, so the call is a no-op.
            if (_smartClientHostAdapter != null)
            {
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so Invoke runs the
                // close synchronously on that same thread before Close returns.
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    _smartClientHostAdapter.Close(true);
                });
            }
        }

        /// <summary>
        /// Starts true so Apply is enabled before any input is validated.
        /// </summary>
        private bool _isApplyButtonEnabled = true;

        /// <summary>
        /// Transpose
        /// </summary>
        public void Transpose()
        {
            // Saves and closes first, so the macro starts with the dialog's values already stored
            // and the host already asked to close. The save happens even when the adapter is null.
            UpdatePreferences();

            if (_smartClientHostAdapter != null)
            {
                // Transpose, PasteRight and PasteDown differ only in this macro name; each follows
                // the same order of save, close and run.
                _smartClientHostAdapter.RunMacro("IntelliCloneTranspose");
            }
        }
        /// <summary>
        /// Paste right
        /// </summary>
        public void PasteRight()
        {
            UpdatePreferences();

            if (_smartClientHostAdapter != null)
            {
                // The copy-right macro is requested only when an adapter exists; otherwise the
                // method only saves and returns.
                _smartClientHostAdapter.RunMacro("IntelliCloneCopyRight");
            }
        }

        /// <summary>
        /// Paste down
        /// </summary>
        public void PasteDown()
        {
            UpdatePreferences();

            if (_smartClientHostAdapter != null)
            {
                // As with the other macros, with no adapter this call is skipped after the save.
                _smartClientHostAdapter.RunMacro("IntelliCloneCopyDown");
            }
        }
   }
}
