/*
 * View model for a screen without user interaction whose only command calls onPopView with the
 * view name "ShowListView". The command is built on first read, reused after that, and can always
 * execute. The constructor and Dispose add nothing to ViewModelBase.
 */
using Talrotro.OfficeTools.LinkManagerUI.Utils;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class NoUserInteractionViewModel : ViewModelBase
    {

        #region Button Commands

        private Utils.RelayCommand _showListCommand;
        public Utils.RelayCommand ShowListCommand
        {
            get
            {
                // Created once and cached in the field, so every binding gets the same command
                // instance.
                if (_showListCommand == null)
                {
                    _showListCommand = new Utils.RelayCommand(
                        param =>
                        {
                            onPopView(new object[] { "ShowListView" });
                        },
                        Param => { return true; }
                        );
                }
                return _showListCommand;
            }
        }

        #endregion


        public NoUserInteractionViewModel()
        {

        }



        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
