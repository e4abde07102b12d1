// Stands in for the COM Scripting Runtime's Scripting.Dictionary (scrrun.dll): keys and items in insertion order.
using System.Collections.Generic;
using System.Linq;

namespace Scripting
{
    public class Dictionary
    {
        private readonly List<KeyValuePair<object, object>> _pairs = new List<KeyValuePair<object, object>>();

        public int Count { get { return _pairs.Count; } }

        public void Add(ref object Key, ref object Item)
        {
            _pairs.Add(new KeyValuePair<object, object>(Key, Item));
        }

        public bool Exists(ref object Key)
        {
            object key = Key;
            return _pairs.Any(p => Equals(p.Key, key));
        }

        /// <summary>The items, in the order they were added.</summary>
        public object Items()
        {
            return _pairs.Select(p => p.Value).ToArray();
        }
    }
}
