/*
 * The worker calls SetAsCompleted once when the operation ends. The caller may poll IsCompleted,
 * wait on AsyncWaitHandle or get the callback, then calls EndInvoke to wait if needed and rethrow
 * any stored exception. _completedState moves once from pending to one of two completed states
 * through Interlocked. The wait handle is only created if someone asks for it.
 */
namespace Talrotro.Util.ServiceAdapters
{
    using System;
    using System.Threading;

    /// <summary>
    /// The non-generic half of the asynchronous-call pattern: completion state, the wait handle, the callback,
    /// and an exception that EndInvoke throws on the caller's thread.
    /// </summary>
    internal class AsyncResultNoResult : IAsyncResult
    {
        private const Int32 StatePending = 0;
        private const Int32 StateCompletedSynchronously = 1;
        private const Int32 StateCompletedAsynchronously = 2;

        private readonly AsyncCallback _asyncCallback;
        private readonly Object _asyncState;
        private Int32 _completedState = StatePending;
        private ManualResetEvent _asyncWaitHandle;
        private Exception _exception;

        public AsyncResultNoResult(AsyncCallback asyncCallback, Object state)
        {
            _asyncCallback = asyncCallback;
            _asyncState = state;
        }

        public void SetAsCompleted(Exception exception, Boolean completedSynchronously)
        {
            _exception = exception;
            // Exchange returns the previous state, so exactly one caller sees StatePending.
            Int32 prevState = Interlocked.Exchange(ref _completedState,
                completedSynchronously ? StateCompletedSynchronously : StateCompletedAsynchronously);
            if (prevState != StatePending)
                throw new InvalidOperationException("You can set a result only once");
            // The state is already completed at this point, so an EndInvoke called from inside the
            // callback skips the wait.
            if (_asyncWaitHandle != null) _asyncWaitHandle.Set();
            if (_asyncCallback != null) _asyncCallback(this);
        }

        public void EndInvoke()
        {
            // When already complete, no handle is created; after a wait, the handle is closed and
            // cleared.
            if (!IsCompleted)
            {
                AsyncWaitHandle.WaitOne();
                AsyncWaitHandle.Close();
                _asyncWaitHandle = null;
            }
            if (_exception != null) throw _exception;
        }

        public Object AsyncState { get { return _asyncState; } }

        public Boolean CompletedSynchronously
        {
            // VolatileRead makes the state written by another thread's Exchange visible here.
            get { return Thread.VolatileRead(ref _completedState) == StateCompletedSynchronously; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (_asyncWaitHandle == null)
                {
                    // done is read before the event exists. If another thread installed a handle
                    // first, ours is closed. If completion landed after done was read,
                    // SetAsCompleted may have seen a null handle, so Set keeps waiters from
                    // blocking forever.
                    Boolean done = IsCompleted;
                    ManualResetEvent mre = new ManualResetEvent(done);
                    if (Interlocked.CompareExchange(ref _asyncWaitHandle, mre, null) != null)
                        mre.Close();
                    else if (!done && IsCompleted)
                        _asyncWaitHandle.Set();
                }
                return _asyncWaitHandle;
            }
        }

        public Boolean IsCompleted
        {
            get { return Thread.VolatileRead(ref _completedState) != StatePending; }
        }
    }
}
