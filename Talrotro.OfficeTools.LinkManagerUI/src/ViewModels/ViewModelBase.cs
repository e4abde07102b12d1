using System;
using System.ComponentModel;
using System.Diagnostics;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Utils;
using Talrotro.OfficeTools.LinkManagerUI.Views;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    /// <summary>
    /// Base class for all ViewModel classes in the application.
    /// It provides support for property change notifications.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// Set by the owner of the view model; nothing here reads or assigns it.
        /// </summary>
        public IAnimatedEntryExitPage AnimationChecker;

        #region Push/Pop View

        #region Raising Push/Pop View Event

        public delegate void PushViewEventHandler(ModelBase nextM, params object[] paramList);

        public delegate void PopViewEventHandler(params object[] paramList);
        #endregion

        #region Push/Pop Event Handler

        public event PushViewEventHandler PushView;

        public event PopViewEventHandler PopView;

        #endregion

        #endregion

        #region Public Members

        #region INotifyPropertyChanged

        private event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// A handler that is already subscribed is not added again, so each handler is invoked at
        /// most once per change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                bool alreadySubscribed = false;
                // alreadySubscribed becomes true when the handler is already present, so it then blocks the
                // add.
                if (_propertyChanged != null)
                {
                    foreach (PropertyChangedEventHandler handler in _propertyChanged.GetInvocationList())
                    {
                        if (handler == value)
                        {
                            alreadySubscribed = true;
                            break;
                        }
                    }
                }

                if (!alreadySubscribed) _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so that an unsubscribe on another thread between the null check
            // and the call cannot cause a null reference.
            var handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Meant to be subscribed to a child object's PropertyChanged, so its change is re-raised
        /// here with the same property name and this object as sender.
        /// </summary>
        public virtual void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion

        #region Push/Pop View Methods.

        public virtual void onPushView(ModelBase nextM, params object[] paramList)
        {
            if (PushView != null)
            {
                PushView(nextM, paramList);
            }
        }

        public virtual void onPopView(params object[] paramList)
        {
            if (PopView != null)
            {
                PopView(paramList);
            }
        }

        protected virtual void onPopViewPropagate(params object[] paramList)
        {
            this.onPopView(paramList);
        }

        protected virtual void onPushViewPropagate(ModelBase nextM, params object[] paramList)
        {
            onPushView(nextM, paramList);
        }

        #endregion

        #region ExitViewCommand

        RelayCommand _exitViewCommand;
        public virtual RelayCommand ExitViewCommand
        {
            get
            {
                // Created once on first access; the view model lowers itself with onPopView and no
                // parameters, and the command can always execute.
                if (_exitViewCommand == null)
                    _exitViewCommand = new RelayCommand(param => onPopView()
                        , param => true);
                return _exitViewCommand;
            }
        }

        #endregion

        #region Events

        #region Raising Page Navigation Events

        public delegate void NavigateToPageEventHandler(ViewModelBase nextPage);
        public delegate void NavigatePageBackEventHandler();

        #endregion

        #region Page Navigation Event Handlers

        /// <summary>
        /// Raised when this page should be swapped with another
        /// </summary>
        public event NavigateToPageEventHandler NavigateToPage;

        /// <summary>
        /// Raised when a page should navigate back to its parent page
        /// </summary>
        public event NavigatePageBackEventHandler NavigatePageBack;

        #endregion

        public virtual void onNavigateToPage(ViewModelBase nextPage)
        {
            if (NavigateToPage != null)
            {
                NavigateToPage(nextPage);
            }
        }

        public virtual void onNavigatePageBack()
        {
            if (this.NavigatePageBack != null)
            {
                NavigatePageBack();
            }
        }
        #endregion
        #endregion // Public Members

        #region Debugging Aides

        /// <summary>
        /// The call is removed from non-DEBUG builds entirely, and an empty name, which means all
        /// properties, is accepted.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (propertyName == string.Empty) return;

            // Verify that the property name matches a real, 
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // By default a bad name is only detected, not reported; subclasses must override
                // the property to make it throw.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns whether an exception is thrown
        /// when an invalid property name is passed to the VerifyPropertyName method.
        /// The default value is false, but subclasses might 
        /// override this property's getter to return true.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion // Debugging Aides

        #region IDisposable Members

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public virtual void Dispose()
        {
            this.OnDispose();
        }

        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion // IDisposable Members
    }
}
