/*
 * Runs each command at once on the calling thread; Start and Stop do nothing, and exceptions reach
 * the caller.
 */
using NLog;

namespace Talrotro.Util.Threading
{
    public class CommandQueueSync : ICommandQueue
    {
        public void Start()
        {
        }

        public void Enqueue(ICommand action)
        {
            action.Execute();
        }

        public void Stop()
        {
        }
    }
}
