namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    using Models;
    using System.Collections.Generic;
    using System.Windows.Controls;

    public class ExcelFilenameValidationRule : ValidationRule
    {
        private static System.Collections.Hashtable _validExtensions;

        public static System.Collections.Hashtable ValidExtensions
        {
            get
            {
                if (_validExtensions == null)
                {
                    _validExtensions = new System.Collections.Hashtable();
                    _validExtensions.Add(".xl*", "");
                    _validExtensions.Add(".xlsx", "");
                    _validExtensions.Add(".xlsm", "");
                    _validExtensions.Add(".xlsb", "");
                    _validExtensions.Add(".xls*", "");
                    _validExtensions.Add(".xls", "");
                    _validExtensions.Add(".xml", "");
                    _validExtensions.Add(".xm*", "");
                    _validExtensions.Add(".xlm", "");
                    _validExtensions.Add(".xlw", "");
                    _validExtensions.Add(".odc", "");
                    _validExtensions.Add(".uxdc", "");
                    _validExtensions.Add(".ods", "");
                }
                return _validExtensions;
            }
        }

        public static bool ValidateStr(string value)
        {
            string fileName = value;
            int pos = fileName.LastIndexOf('.');
            if (pos >= 0)
            {
                // The substring keeps the dot, matching the table keys. For "a.b.xlsm", pos is 3
                // and the extension is ".xlsm".
                string extension = fileName.Substring(pos);
                // Lookup is an exact, case-sensitive key match. For "C:\data\*.xlsx" the extension
                // ".xlsx" passes, but ".XLSX" fails. Entries such as ".xl*" match only a mask that
                // ends in those exact characters.
                return ValidExtensions.ContainsKey(extension);
            }
            // A value with no dot at all, such as "report", is rejected.
            return false;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (ValidateStr((string)value))
                return new ValidationResult(true, "");
            return new ValidationResult(false, "The mask uses an invalid extension for Excel files.");
        }
    }

    public class MainPageViewModel : ViewModelBase
    {
        public delegate bool ApproveQuitApplicationHandler();

        private Models.DataMonitor _dataMonitor;

        private Stack<ViewModelBase> _viewModelStack;

        public ViewModelBase CurrentContentViewModel { get; private set; }

        /// <summary>
        /// Shortcut property to the fundamental DataMonitor object in the model
        /// </summary>
        public DataMonitor dataMonitor
        {
            set
            {
                // The monitor can be injected only once. A second assignment throws.
                if (_dataMonitor == null)
                {
                    _dataMonitor = value;
                }
                else
                {
                    throw new System.FieldAccessException("Cannot assign DataMonitor after it was already injected!");
                }
            }
            get
            {
                if (_dataMonitor == null)
                {
                    throw new System.FieldAccessException("DataMonitor was never injected!");
                }
                return _dataMonitor;
            }
        }

        /// <summary>
        /// Callback to pop up the dialog in the view for confirming application shutdown.
        /// </summary>
        public ApproveQuitApplicationHandler ApproveQuitApplication;

        /// <summary>
        /// Initialization of the component. Must be done after model injection.
        /// </summary>
        public void prepareInitialView()
        {
            // dataMonitor must already be injected, otherwise its getter throws.
            this._viewModelStack.Push(new ShapeUpdateListViewModel(dataMonitor));

            this.CurrentContentViewModel = this._viewModelStack.Peek();
            // Subscribe before the first navigation so the initial screen can push or pop straight
            // away.
            this.CurrentContentViewModel.PopView += this.onPopViewEvent;
            this.CurrentContentViewModel.PushView += this.onPushViewEvent;

            this.onNavigateToPage(CurrentContentViewModel);
        }

        /// <summary>
        /// ViewModel constructor: Create an empty ViewModel to be populated later. All of these need to be
        /// set once the object is assigned to the view's DataContext
        /// </summary>
        public MainPageViewModel()
        {
            this._viewModelStack = new Stack<ViewModelBase>();
        }

        /// <summary>
        /// "PushView" callback for when CurrentContentViewModel tells us to switch its own focus
        /// to a different view.
        /// </summary>
        /// <param name="nextModel">Model the next view is built for</param>
        /// <param name="paramList">List of parameters to pass in</param>
        public void onPushViewEvent(ModelBase nextModel, params object[] paramList)
        {
            ViewModelBase nextViewModel = null;
            // Only a ShapeUpdate model opens a screen. Any other model type leaves the stack and
            // the current view unchanged.
            if (nextModel.GetType() == typeof(Models.ShapeUpdate))
            {
                nextViewModel = new ShapeUpdateSetSourceViewModel((Models.ShapeUpdate)nextModel, this._dataMonitor);
            }

            if (nextViewModel != null)
            {
                // The new screen gets the same push and pop handlers so it can navigate further.
                // Dispose and onPopViewEvent detach them again.
                this._viewModelStack.Push(nextViewModel);
                this.CurrentContentViewModel = this._viewModelStack.Peek();
                this.CurrentContentViewModel.PopView += this.onPopViewEvent;
                this.CurrentContentViewModel.PushView += this.onPushViewEvent;

                this.OnPropertyChanged("CurrentContentViewModel");

                this.onNavigateToPage(nextViewModel);
            }
        }

        /// <summary>
        /// "PopView" callback for when CurrentContentViewModel tells us it is done and wants to
        /// go back to the last view that was shown
        /// </summary>
        /// <param name="paramList">List of parameters to pass in</param>
        public void onPopViewEvent(params object[] paramList)
        {
            // The quit prompt appears only when the last screen asks to go back with no
            // parameters. If the user approves, the pop still goes ahead and empties the stack.
            if (this._viewModelStack.Count <= 1 && paramList.Length == 0)
            {
                if (!this.onApproveQuitApplication())
                    return;
            }

            // Detach before popping so the screen being removed can no longer trigger navigation.
            this.CurrentContentViewModel.PopView -= this.onPopViewEvent;
            this.CurrentContentViewModel.PushView -= this.onPushViewEvent;

            this._viewModelStack.Pop();

            foreach (object item in paramList)
            {
                // Any instance of ViewModelBase or a class derived from it is pushed here.
                if (item is ViewModelBase)
                {
                    ViewModelBase newItem = (ViewModelBase)item;
                    this._viewModelStack.Push(newItem);
                }
                else if (item.GetType() == typeof(string) && item.ToString().Equals("ShowListView"))
                {
                    // CurrentContentViewModel still refers to the screen just popped. It is only
                    // updated after this loop.
                    if (this.CurrentContentViewModel.GetType() == typeof(NoUserInteractionViewModel))
                    {
                        // This restores the list screen when the removed screen was the
                        // no-interaction screen.
                        this._viewModelStack.Push(new ShapeUpdateListViewModel(dataMonitor));
                        this.CurrentContentViewModel = this._viewModelStack.Peek();
                        this.CurrentContentViewModel.PopView += this.onPopViewEvent;
                        this.CurrentContentViewModel.PushView += this.onPushViewEvent;
                    }
                }
            }

            if (this._viewModelStack.Count > 0)
            {
                this.CurrentContentViewModel = this._viewModelStack.Peek();
                this.OnPropertyChanged("CurrentContentViewModel");

                this.onNavigatePageBack();
            }
            else
            {
                // The stack is empty, so navigation leaves this page entirely.
                onPopView();
            }
        }

        public bool onApproveQuitApplication()
        {
            if (this.ApproveQuitApplication != null)
                return this.ApproveQuitApplication();
            // With no handler attached, quitting is refused and the last screen stays.
            return false;
        }

        /// <summary>
        /// Dispose of this object's resources: This object is to be disposed of before the program
        /// terminates to prevent memory leaks. It should be called from within the view's closing event.
        /// </summary>
        public override void Dispose()
        {
            // Screens are unwound from the top. Each one is detached from this object's handlers
            // and then disposed.
            while (this._viewModelStack.Count > 0)
            {
                this.CurrentContentViewModel = this._viewModelStack.Peek();

                this.CurrentContentViewModel.PopView -= this.onPopViewEvent;
                this.CurrentContentViewModel.PushView -= this.onPushViewEvent;
                this.CurrentContentViewModel.Dispose();

                this._viewModelStack.Pop();
            }
            base.Dispose();
        }
    }
}
