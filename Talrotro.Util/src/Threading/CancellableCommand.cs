/*
 * Delays a wrapped command until a wait times out, then runs it unless a cancel handle is
 * signalled first.
 */
using System.Threading;


namespace Talrotro.Util.Threading
{
    public class CancellableCommand : ICommand
    {
        /// <summary>
        /// The timeout is in milliseconds and restarts from zero each time the keep-waiting handle
        /// is signalled.
        /// </summary>
        public CancellableCommand(ICommand underlying, WaitHandle cancelEvent, WaitHandle keepWaitingEvent, int millisecondsTimeout)
        {
            this.underlying = underlying;
            this.cancelEvent = cancelEvent;
            this.keepWaitingEvent = keepWaitingEvent;
            this.millisecondsTimeout = millisecondsTimeout;
        }
        #region ICommand Members
        public void Execute()
        {
            int waitResult;
            do
            {
                // WaitAny returns 0 for the cancel handle, 1 for the keep-waiting handle and
                // WaitHandle.WaitTimeout otherwise. When both handles are signalled the lower
                // index, cancel, wins.
                waitResult = WaitHandle.WaitAny(new WaitHandle[] { cancelEvent, keepWaitingEvent }, millisecondsTimeout, false);
            }
            while (waitResult == 1); //don't loop if you've timed out.

            if (waitResult != 0) //i.e. cancel event wasn't set
            {
                underlying.Execute();
            }
        }

        #endregion

        private readonly ICommand underlying;
        private readonly WaitHandle cancelEvent;
        private readonly WaitHandle keepWaitingEvent;
        private readonly int millisecondsTimeout;
    }
}
