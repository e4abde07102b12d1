using System;
using System.Collections;
using System.Text;
using System.Threading;

// CompoundKey:
// Class can be used to combine multiple objects into a single key.
// Handles hashing and comparision between these multiple objects.
// For instance to lookup something by username, password and computerId we can use
// a dictionary of Dictionary<CompoundKey, string> and perform lookups like
// if (!DictionaryVar.TryGetValue(new CompoundKey("username", "password", 123), mypass) return null;
//
// ExpiringCache:
// A generic, thread-safe cache that can be used to store and automatically expire items after
// a certain number of milliseconds.
//
// Supports generic expiration handler delegate.
// Basic Usage:
// using (ExpiringCache<string, int> cache = new ExpiringCache<string, int>())
// {
//     cache.AddItem("sometime", 1000, 10000, ReferLater);
// 	   // do some things
//     int i = cache.GetItem("sometime", true);
// }
// private static void ReferLater(int state)
// {
//     Console.WriteLine("Hello from {0}", state);
// }

namespace Talrotro.Util.Collections
{
    /// <summary>
    /// Keys compare element by element and nested collections are compared by content, so equal
    /// arrays give equal keys.
    /// </summary>
    public class CompoundKey
    {
        private readonly object[] objs;

        /// <summary>
        /// The hash is cached on first use, so the objects passed in must not change once the key
        /// sits in a dictionary.
        /// </summary>
        private int hashCode;
        private bool hashCodeComputed;
        private string strVal;

        public CompoundKey(params object[] objs)
        {
            if (objs == null)
            {
                throw new ArgumentNullException("objs");
            }

            this.objs = objs;
        }

        public override bool Equals(object obj)
        {
            CompoundKey key = obj as CompoundKey;
            if (key == null)
            {
                return false;
            }
            return Equals(objs, key.objs);
        }

        public override int GetHashCode()
        {
            if (!hashCodeComputed)
            {
                hashCode = GetHashCode(objs);
                hashCodeComputed = true;
            }
            return hashCode;
        }

        public override string ToString()
        {
            if (strVal == null)
            {
                // cache it
                StringBuilder s = new StringBuilder();
                foreach (object o in objs)
                {
                    s.Append(o != null ? o.ToString() : "null");
                    s.Append(",");
                }
                strVal = s.ToString();
            }
            return strVal;
        }

        /// <summary>
        /// XOR of the element hashes, ignoring nulls; the result does not depend on order, so
        /// ("a","b") and ("b","a") hash alike and only Equals separates them.
        /// </summary>
        private static int GetHashCode(ICollection objs)
        {
            int code = 0;
            IEnumerator i = objs.GetEnumerator();
            while (i.MoveNext())
            {
                object o = i.Current;
                if (o != null)
                {
                    // if it's a collection then recurse
                    ICollection c = o as ICollection;
                    code = code ^ (c == null ? o.GetHashCode() : GetHashCode(c));
                }
            }
            return code;
        }

        /// <summary>
        /// Elements are compared pairwise in order; two nulls match, and a null matches nothing
        /// else.
        /// </summary>
        private static bool Equals(ICollection first, ICollection second)
        {
            if (first.Count != second.Count)
            {
                return false;
            }

            IEnumerator i1 = first.GetEnumerator();
            IEnumerator i2 = second.GetEnumerator();
            while (i1.MoveNext())
            {
                i2.MoveNext();
                object o = i1.Current;
                object x = i2.Current;
                ICollection c = o as ICollection;
                ICollection d = x as ICollection;
                if (o != null || x != null)
                {
                    if (o == null)
                    {
                        return false;
                    }
                    if (c != null && d != null)
                    {
                        if (!Equals(c, d))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!o.Equals(x))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Thread-safe store whose entries expire after a timeout; the expiry handler runs outside the
    /// lock, once for each expired entry.
    /// </summary>
    public sealed class ExpiringCache<K, T> : IDisposable // K is for key, T is for value 
    {
        /// <summary>
        /// Zero period makes the timer one-shot, and every callback schedules the next due time
        /// itself.
        /// </summary>
        private const int _lazyCleanupInterval = 0;
        private readonly System.Threading.Timer _timer;
        private readonly System.Collections.Generic.Dictionary<K, AsyncStateManagedItem<K,T>> _requestsInProcess; 
        private readonly object _synchObj;
        private readonly object _timerSynchObj;
        private readonly ExpiredHandler _defaultExpiredHandler;
        private bool _doShutdown;

        public ExpiringCache()
        {
            _doShutdown = false;
            _synchObj = new object();
            _timerSynchObj = new object();
            _requestsInProcess = new System.Collections.Generic.Dictionary<K,AsyncStateManagedItem<K,T>>();
            // initialize the timer after the cache is initialized
            _timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerElapsed), this, System.Threading.Timeout.Infinite,
                                      _lazyCleanupInterval);
        }

        public ExpiringCache(ExpiredHandler defaultExpiredHandler)
        {
            _defaultExpiredHandler = defaultExpiredHandler;
            _doShutdown = false;
            _synchObj = new object();
            _timerSynchObj = new object();
            _requestsInProcess = new System.Collections.Generic.Dictionary<K, AsyncStateManagedItem<K,T>>();
            // initialize the timer after the cache is initialized
            _timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerElapsed), this, System.Threading.Timeout.Infinite,
                                      _lazyCleanupInterval);
        }

        public void AddItem(K uniqueId, T state, int timeoutMilliseconds)
        {
            AddItem(uniqueId, state, timeoutMilliseconds, _defaultExpiredHandler);
        }

        public void AddItem(
            K uniqueId,
            T state,
            int timeoutMilliseconds,
            ExpiredHandler Expired)
        {
            // A missing handler falls back to the default; if that is also null the add throws.
            if (Expired == null)
            {
                // use the default handler
                Expired = _defaultExpiredHandler;
            }
            if (state == null)
            {
                throw new System.ArgumentNullException("state", "null passed to AddItem");
            }
            if (uniqueId == null)
            {
                throw new System.ArgumentNullException("uniqueId", "null passed to AddItem");
            }
            if (Expired == null)
            {
                throw new System.ArgumentNullException("Expired", "null passed to AddItem");
            }
            lock (_synchObj)
            {
                // if the object has been disposed, don't add anything to the dictionary
                if (_doShutdown)
                {
                    // it's been disposed. ignore this add.
                    return;
                }
                // Dictionary.Add throws on a duplicate key, so an id must be removed before it is
                // added again.
                _requestsInProcess.Add(uniqueId, new AsyncStateManagedItem<K, T>(uniqueId, state, timeoutMilliseconds, Expired));
            }
            // we need to simulate a timer_expired event. that way the entry we just added can be
            // timed out when it is due. by simulating an expiration event, the timer will start 
            // ticking for another _lazyCleanupInterval milliseconds. we don't care about the state
            // being passed across the thread boundary. its just laziness on our part to do a state
            // verification within the TimerElapsed
            _timer.Change(0, 0);
        }

        public delegate void ExpiredHandler(T state);

        // returns default(T) if the item does not exist or is marked for removal
        public T GetItem(K uniqueId, bool fRemove)
        {
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId", "Argument to RemoveItem must be non-null");
            }
            T retVal = default(T);
            lock (_synchObj)
            {
                if (!_doShutdown)
                {
                    AsyncStateManagedItem<K, T> asmi = null;
                    if (_requestsInProcess.TryGetValue(uniqueId, out asmi))
                    {
                        if (asmi != null && !asmi.RemoveItem)
                        {
                            // an expiration handler can be given. if an item that was removed expires, because someone removed
                            // it then the callback should not execute.
                            retVal = asmi.CallerState;
                            if (fRemove)
                            {
                                _requestsInProcess.Remove(uniqueId);
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns null rather than an empty array when nothing is stored.
        /// </summary>
        public T[] GetAllItems(bool fRemove)
        {
            T[] retArray = null;
            lock (_synchObj)
            {
                if (!_doShutdown)
                {
                    if (_requestsInProcess.Count > 0)
                    {
                        // first, we collect all items not marked for removal
                        System.Collections.Generic.List<AsyncStateManagedItem<K, T>> tempList = new System.Collections.Generic.List<AsyncStateManagedItem<K, T>>();
                        foreach (AsyncStateManagedItem<K, T> item in _requestsInProcess.Values)
                        {
                            if (!item.RemoveItem)
                            {
                                tempList.Add(item);
                            }
                        }
                        if (tempList.Count > 0)
                        {
                            retArray = new T[tempList.Count];
                            int i = 0;
                            foreach (AsyncStateManagedItem<K, T> item in tempList)
                            {
                                retArray[i++] = item.CallerState;
                                if (fRemove)
                                {
                                    _requestsInProcess.Remove(item.UniqueId);
                                }
                            }
                        }
                    }
                }
            }
            return retArray;
        }

        /// <summary>
        /// Returns true only when an entry was found and removed.
        /// </summary>
        public bool Remove(K uniqueId)
        {
            if (uniqueId == null)
            {
                throw new ArgumentNullException("uniqueId", "Argument to RemoveItem must be non-null");
            }
            lock (_synchObj)
            {
                AsyncStateManagedItem<K, T> asmi = null;
                if (_doShutdown || !_requestsInProcess.TryGetValue(uniqueId, out asmi) || asmi == null || asmi.RemoveItem)
                {
                    return false;
                }
                return _requestsInProcess.Remove(uniqueId);
            }
        }

        /// <summary>
        /// Reads the dictionary under the lock.
        /// </summary>
        public bool IsRequestOnTheFly(K requestId)
        {
            lock (_synchObj)
            {
                return _requestsInProcess.ContainsKey(requestId);
            }
        }

        /// <summary>
        /// Waits up to one second for each lock; if either wait fails the timer is left running,
        /// but the shutdown flag stops further work.
        /// </summary>
        public void Dispose()
        {
            bool fTemp = _doShutdown;
            _doShutdown = true;
            if (!fTemp)
            {
                // disposing the timer is too finicky.
                // once it is disposed, and done so on a separate thread,
                // we very well could end up timing out more than once. so
                // we try once to do things gracefully. the second time if this
                // thread already entered the _synchObj lock, we fail. we cannot
                // dispose the timer on this thread, because it could be in the middle
                // of running and we wouldn't be able to catch the ObjectDisposedException
                bool fLockedTimer = false;
                bool fLockedMain = false;
                try
                {
                    fLockedMain = System.Threading.Monitor.TryEnter(_synchObj, 1000);
                    if(fLockedMain)
                    {
                        // this is catered to expirycache usage though.
                        // expiringcache never disposes callerstate items. there could 
                        // be a non-convergence between us waiting to get lock and timer
                        // being set at the end of this scope.
                        fLockedTimer = System.Threading.Monitor.TryEnter(_timerSynchObj, 1000);
                        if (fLockedTimer)
                        {
                            _timer.Dispose();
                            _requestsInProcess.Clear();
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    if (fLockedTimer)
                    {
                        System.Threading.Monitor.Exit(_timerSynchObj);
                    }
                    if (fLockedMain)
                    {
                        System.Threading.Monitor.Exit(_synchObj);
                    }
                }
            }
        }

        /// <summary>
        /// Removes expired or flagged entries under the lock, then calls their handlers after the
        /// lock is released, so a handler may call back into the cache.
        /// </summary>
        private int ProcessAllWaiters(DateTime dtStart)
        {
            System.Collections.ArrayList al = null;
            int retMilliseconds = -1;
            DateTime earliestItem = DateTime.MaxValue;
            lock (_synchObj)
            {
                if (_requestsInProcess.Count > 0)
                {
                    al = new System.Collections.ArrayList();
                    foreach (AsyncStateManagedItem<K, T> i in _requestsInProcess.Values)
                    {
                        if (i.RemoveItem)
                        {
                            al.Add(i);
                        }
                        else
                        {
                            if (i.Deadline.Ticks <= dtStart.Ticks)
                            {
                                al.Add(i);
                            }
                            else
                            {
                                if (i.Deadline.Ticks < earliestItem.Ticks)
                                {
                                    earliestItem = i.Deadline;
                                }
                            }
                        }
                    }
                    foreach (AsyncStateManagedItem<K, T> i in al)
                    {
                        _requestsInProcess.Remove(i.UniqueId);
                    }
                    if (_requestsInProcess.Count > 0)
                    {
                        // Only the millisecond fields are compared, so the delay stays under one
                        // second; when the difference is not positive it becomes 100.
                        if (earliestItem.Millisecond > dtStart.Millisecond)
                        {
                            retMilliseconds = earliestItem.Millisecond - dtStart.Millisecond;
                        }
                        // Waits are never shorter than 100 ms while entries remain; -1 (no
                        // entries) stops the timer.
                        if (retMilliseconds < 100)
                        {
                            retMilliseconds = 100;
                        }
                    }
                }
            }
            if (al != null && al.Count > 0)
            {
                foreach (AsyncStateManagedItem<K, T> i in al)
                {
                    if (i.Expired != null)
                    {
                        try
                        {
                            i.Expired(i.CallerState);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
            return retMilliseconds;
        }

        private void TimerElapsed(object state)
        {
            // we can only dispose the timer when we start executing this callback. otherwise we'll
            // stop the timer while it is running this code. it's a stop-the-world model.
            // not (pretty), but we will block waiting for possible dispose calls.
            bool fLocked = false;
            int nMilliseconds = -1;
            try
            {
                // If Dispose holds the timer lock, this tick gives up and is retried after 100 ms.
                fLocked = System.Threading.Monitor.TryEnter(_timerSynchObj, 100);
                if (fLocked)
                {
                    try
                    {
                        if (!_doShutdown)
                        {
                            nMilliseconds = ProcessAllWaiters(System.DateTime.Now);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            finally
            {
                if (fLocked)
                {
                    System.Threading.Monitor.Exit(_timerSynchObj);
                }
                if (!_doShutdown)
                {
                    // if we didn't lock it, why not try slightly later? if there's pending work
                    // do it right away.
                    if (fLocked)
                    {
                        // nMilliseconds of -1 means Timeout.Infinite, so the timer idles until
                        // AddItem wakes it.
                        _timer.Change(nMilliseconds, 0);
                    }
                    else
                    {
                        _timer.Change(100, 0);
                    }
                }
            }
        }

        public int RequestsInProcess
        {
            get
            {
                return _requestsInProcess.Count;
            }
        }

        // nested class to encapsulate asynch managed data
        private class AsyncStateManagedItem<KMI, TMI>
        {
            public readonly DateTime Deadline; // when an item will time out (if it hasn't been removed yet)
            public readonly TMI CallerState; // state that was provided by the caller in the original request
            public readonly KMI UniqueId; // thread requestId
            public readonly ExpiredHandler Expired;
            /// <summary>
            /// Nothing shown sets this flag; it is only read.
            /// </summary>
            public bool RemoveItem; // flag to indicate if the item should be removed or not. items are scheduled for removal when the asynch operation completes.
            public bool IsTimeout; // did the item actually time out, or was it removed by the caller?

            public AsyncStateManagedItem(KMI uniqueId, TMI callerState, int timeoutMilliseconds, ExpiredHandler expired)
            {
                CallerState = callerState;
                UniqueId = uniqueId;
                Deadline = System.DateTime.Now.AddMilliseconds(timeoutMilliseconds);
                Expired = expired;
                RemoveItem = false;
                IsTimeout = false;
            }
        }
    }
}
