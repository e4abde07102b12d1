using System;

namespace Talrotro.Util.Collections
{
    /// <summary>
    /// A class with a key value pair. Supports equals comparison.
    /// </summary>
    public class KeyValue : IComparable
    {
        public readonly string Key;
        public readonly string Value;
       
        public KeyValue(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Keys compare case-insensitively but values exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            KeyValue test = obj as KeyValue;
            if (test == null)
            {
                return false;
            }

            return (Key.ToUpper() == test.Key.ToUpper() && Value == test.Value);
        }

        /// <summary>
        /// Hashes the upper-cased key, so keys differing only in case hash alike, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.ToUpper().GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}={1}", Key, Value);
        }

        #region IComparable Members
        /// <summary>
        /// Compare the key of this KeyValue to that of another KeyValue
        /// </summary>
        /// <param name="obj">The KeyValue to compare against</param>
        /// <returns>The result of calling CompareTo on this KeyValue's to the other KeyValue's keys</returns>
        public int CompareTo(object obj)
        {
            // Orders by upper-cased key; throws if obj is not a KeyValue.
            return Key.ToUpper().CompareTo(((KeyValue)obj).Key.ToUpper());
        }
        #endregion
    }
}
