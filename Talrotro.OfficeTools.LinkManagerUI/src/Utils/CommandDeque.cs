/*
 * Runs queued commands one at a time on a background thread. Callers add commands under a shared
 * lock and set an auto-reset event, which wakes the worker thread. The worker peeks at the head,
 * executes it, and only then removes that same instance, so the command stays in the queue while
 * it runs. A command whose Execute throws is logged and moved to the tail. Stop clears the queue
 * and wakes the worker so its loop ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Talrotro.Util.Threading;
using System.Security.Permissions;
using NLog;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    public class CommandDeque : ICommandQueue
    {
        readonly AutoResetEvent queueChanged = new AutoResetEvent(false);
        private readonly Deque<ICommand> queue = new Deque<ICommand>();

        private readonly object syncRoot = new object();

        private bool stopRequested;
        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();

        public CommandDeque()
        {
        }

        public void Start()
        {
            stopRequested = false;
            new Thread(WatchActionsFromQueue).Start();
        }

        /// <summary>
        /// Plain Enqueue adds at the head, so the newest command runs next, ahead of older ones.
        /// </summary>
        public void Enqueue(ICommand action)
        {
            EnqueueHead(action);
        }

        public void EnqueueHead(ICommand action)
        {
            lock (syncRoot)
            {
                queue.EnqueueHead(action);
            }

            queueChanged.Set();
        }

        public void EnqueueTail(ICommand action)
        {
            lock (syncRoot)
            {
                queue.EnqueueTail(action);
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

            // Without this signal, a worker blocked in WaitOne would not see the stop flag.
            queueChanged.Set();
        }

        private void WatchActionsFromQueue()
        {
            while (!stopRequested)
            {
                // Several Sets made while nobody waits merge into one wake-up, which is why
                // ProcessQueue drains the whole queue rather than running one command per signal.
                queueChanged.WaitOne();
                ProcessQueue();
            }
        }

        private void ProcessQueue()
        {
            ICommand action;
            while (!stopRequested && PeekSafe(out action))
            {
                var dequeued = false;
                try
                {
                    action.Execute();
                    dequeued = true;
                }
                catch (Exception ex)
                {
                    LOGGER.Error(ex, "Command failed; it is queued again at the tail.");
                    // Queue the command for later execution
                    DequeueSafe(action);
                    // A failing command that is alone in the queue is peeked again at once, so it
                    // is retried until it succeeds or Stop is called.
                    EnqueueTail(action);
                }

                // Removes the finished command from the queue, even when a new command was
                // pushed to the head during execution.
                if (dequeued) DequeueSafe(action);
                Thread.Sleep(0);
            }
        }

        private void DequeueSafe(ICommand action)
        {
            lock (syncRoot)
            {
                // The identity check stops a command from removing a different one that was put at
                // the head after it; those are put back in their original order.
                var ahead = new Stack<ICommand>();
                // Example: the queue holds C, B, A, with A running and C and B pushed meanwhile. C
                // and B go onto the stack and A is dropped. B and then C are put back at the head,
                // giving C, B. If the command is absent, every entry is removed and restored
                // unchanged.
                while (queue.Count > 0)
                {
                    var head = queue.Head;
                    queue.DequeueHead();
                    if (head == action) break;
                    ahead.Push(head);
                }

                while (ahead.Count > 0)
                    queue.EnqueueHead(ahead.Pop());
            }
        }

        private bool PeekSafe(out ICommand action)
        {
            lock (syncRoot)
            {
                var count = queue.Count;
                // An empty queue gives false and a null command, which ends the processing loop.
                action = count > 0 ? queue.Head : null;
                return count > 0;
            }
        }
    }
}
