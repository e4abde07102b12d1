namespace Talrotro.Util.Threading
{
    /// <summary>
    /// Unit of work queued and executed on a worker thread.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Execute the command. Normally called by a command queue.
        /// </summary>
        void Execute();
    }
}
