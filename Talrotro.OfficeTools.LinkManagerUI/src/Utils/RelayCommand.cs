using System;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    /// <summary>
    /// The link manager's name for the shared RelayCommand of the WPF controls.
    /// </summary>
    public class RelayCommand : Talrotro.OfficeTools.WPF.Controls.RelayCommand
    {
        public RelayCommand(Action<object> execute)
            : base(execute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute)
        {
        }
    }
}
