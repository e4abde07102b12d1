/*
 * Runs queued commands one at a time, in order, on a single background thread started by Start.
 * Enqueue and Stop touch the queue under syncRoot and signal an auto-reset event. The worker wakes
 * on that event and drains every command present, so several signals in a row coalesce without
 * losing work. Stop clears pending commands and wakes the worker so its loop ends.
 */
using System.Collections.Generic;
using System.Threading;
using NLog;

namespace Talrotro.Util.Threading
{
    public class CommandQueue : ICommandQueue
    {
        public void Start()
        {
            stopRequested = false;
            new Thread(WatchActionsFromQueue).Start();
        }

        public void Enqueue(ICommand action)
        {
            lock (syncRoot)
            {
                queue.Enqueue(action);
            }
            queueChanged.Set();
        }

        public void Stop()
        {
            stopRequested = true;
            lock (syncRoot)
            {
                queue.Clear();
            }
            queueChanged.Set();
        }

        private void WatchActionsFromQueue()
        {
            while(!stopRequested)
            {
                queueChanged.WaitOne();
                ProcessQueue();
            }
        }

        private void ProcessQueue()
        {
            ICommand action;
            // The command stays at the head while it runs and is removed only after it finishes.
            // DequeueSafe checks that it is still the head because Stop may have cleared the queue
            // in between.
            while(!stopRequested && PeekSafe(out action))
            {
                try
                {
                    action.Execute();
                }
                catch(System.Exception ex)
                {
                    // Exceptions are logged and the command is still dequeued, so one failing
                    // command neither stops the worker nor blocks later ones.
                    LOGGER.ErrorException("Unhandled exception when executing a command", ex);
                }
                DequeueSafe(action);
                // Yields the rest of the time slice between commands.
                Thread.Sleep(0);
            }
        }

        private void DequeueSafe(ICommand action)
        {
            lock (syncRoot)
            {
                if(queue.Count > 0 && queue.Peek() == action)
                {
                    queue.Dequeue();
                }
                
            }
        }

        private bool PeekSafe(out ICommand action)
        {
            lock(syncRoot)
            {
                int count = queue.Count;
                action = count > 0 ? queue.Peek() : null;
                return count > 0;
            }
        }

        private     static readonly Logger      LOGGER              = LogManager.GetCurrentClassLogger();
        private     readonly AutoResetEvent     queueChanged        = new AutoResetEvent(false);
        private     readonly Queue<ICommand>    queue               = new Queue<ICommand>();
        private     readonly object             syncRoot            = new object();
        private     bool                        stopRequested       = false;
    }
}
