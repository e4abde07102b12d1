/*
 * Wraps a parameterless delegate as an ICommand so plain methods can be queued or decorated like
 * other commands.
 */
namespace Talrotro.Util.Threading
{
    public class CommandAdapter : ICommand
    {
        public delegate void ExecuteDelegate();

        public CommandAdapter(ExecuteDelegate execute)
        {
            this.execute = execute;
        }

#region ICommand Members

        public void Execute()
        {
            execute();
        }

#endregion
        
        private readonly ExecuteDelegate execute;
    }
}
