namespace Talrotro.Util.Threading
{
    /// <summary>
    /// Manages a queue of commands to be executed on a single
    /// worker thread.
    /// </summary>
    /// <remarks>
    /// The abstraction hides whether you are working with a dedicated
    /// thread per queue or have a number of queues competing for a single
    /// worker thread.  It is assumed that commands within a queue preserve
    /// order.
    /// </remarks>
    public interface ICommandQueue
    {
        /// <summary>
        /// Start the thread where commands will be executed.
        /// </summary>
        void Start();

        /// <summary>
        /// Add a command to the queue which will be executed as soon as possible.
        /// </summary>
        void Enqueue(ICommand action);

        /// <summary>
        /// Shut down the worker thread in an orderly fashion.
        /// </summary>
        void Stop();
    }
}
