/*
 * Extends AsyncResultNoResult to carry a typed result. SetAsCompleted stores the value and then
 * completes through the base with null as its first argument. EndInvoke runs the base EndInvoke
 * before returning the stored value.
 */
namespace Talrotro.Util.ServiceAdapters
{
    using System;

    internal class AsyncResult<TResult> : AsyncResultNoResult
    {
        private TResult _result;

        public AsyncResult(AsyncCallback asyncCallback, Object state) 
            : base(asyncCallback, state) { }

        public void SetAsCompleted(TResult result, Boolean completedSynchronously)
        {
            _result = result;
            base.SetAsCompleted(null, completedSynchronously);
        }

        public new TResult EndInvoke()
        {
            base.EndInvoke();
            return _result;
        }
    }

}
