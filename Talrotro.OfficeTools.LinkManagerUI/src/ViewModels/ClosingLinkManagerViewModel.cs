/*
 * Gives the closing screen a fixed delay value and a lazily built command that raises the
 * QuitApplicationDirectly event when run; nothing happens if no handler is attached.
 */
using Talrotro.OfficeTools.LinkManagerUI.Utils;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    class ClosingLinkManagerViewModel : ViewModelBase
    {

        public event QuitApplicationEventHandler QuitApplicationDirectly;

        public int TimeToShowQuitCommand => 30;

        RelayCommand _forceQuitCommand = null;
        public RelayCommand ForceQuitCommand
        {
            get
            {
                if (this._forceQuitCommand == null)
                {
                    this._forceQuitCommand =
                        new RelayCommand(param => onQuitApplicationDirectly(), param => true);
                }
                return this._forceQuitCommand;
            }
        }

        protected virtual void onQuitApplicationDirectly()
        {
            // The delegate is copied to a local first, so a handler removed between the check and
            // the call cannot cause a null reference.
            QuitApplicationEventHandler handler = QuitApplicationDirectly;
            handler?.Invoke();
        }
    }
}
