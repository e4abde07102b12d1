using Talrotro.Util.Threading;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    /// <summary>
    /// One background worker for slow helper jobs such as loading thumbnails. High-priority jobs run
    /// before those already waiting; the worker starts on first use and again after Terminate.
    /// </summary>
    public static class HelperTaskDispatcher
    {
        private static readonly object SyncRoot = new object();
        private static CommandDeque _queue;

        private static CommandDeque Queue
        {
            get
            {
                lock (SyncRoot)
                {
                    if (_queue == null)
                    {
                        _queue = new CommandDeque();
                        _queue.Start();
                    }
                    return _queue;
                }
            }
        }

        public static void EnqueueHighPriorityTask(CommandAdapter.ExecuteDelegate task)
        {
            Queue.EnqueueHead(new CommandAdapter(task));
        }

        public static void EnqueueLowPriorityTask(CommandAdapter.ExecuteDelegate task)
        {
            Queue.EnqueueTail(new CommandAdapter(task));
        }

        public static void Terminate()
        {
            lock (SyncRoot)
            {
                if (_queue != null)
                {
                    _queue.Stop();
                    _queue = null;
                }
            }
        }
    }
}
