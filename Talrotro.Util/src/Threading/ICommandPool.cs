namespace Talrotro.Util.Threading
{
    /// <summary>
    /// Provides access to a request manager.
    /// </summary>
    public interface ICommandPool
    {
        /// <summary>
        /// Hands the command over for later execution rather than running it immediately.
        /// </summary>
        void AddRequest(ICommand request);
    }
}
