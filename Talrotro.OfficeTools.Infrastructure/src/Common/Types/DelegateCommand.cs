using System;
using Talrotro.OfficeTools.WPF.Controls;

namespace Talrotro.OfficeTools.Infrastructure.Common.Types
{
    /// <summary>
    /// The name the view models use for the controls library's RelayCommand.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute)
        {
        }
    }
}
