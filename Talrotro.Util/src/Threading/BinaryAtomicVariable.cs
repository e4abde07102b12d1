/*
 * A thread-safe flag stored as a long and switched between 0 and 1 with interlocked
 * compare-and-swap.
 */
using System;
using System.Threading;


namespace Talrotro.Util.Threading
{
    public struct BinaryAtomicVariable 
    {
        public BinaryAtomicVariable(long initialValue)
        {
            _value = initialValue;
        }

        /// <summary>
        /// Returns the prior state: false means this call set the flag, and true means it was
        /// already set. Unset instead returns true only when it cleared the flag.
        /// </summary>
        public bool Set()
        {
            return Convert.ToBoolean(Interlocked.CompareExchange(ref _value, 1, 0));
        }
        public bool Unset()
        {
            return Convert.ToBoolean(Interlocked.CompareExchange(ref _value, 0, 1));
        }

        public bool IsSet()
        {
            return Convert.ToBoolean(Interlocked.Read(ref _value));
        }

        private long _value;
    }
}
