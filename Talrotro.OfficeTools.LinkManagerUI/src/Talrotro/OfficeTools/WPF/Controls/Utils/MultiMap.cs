/*
 * Maps each key to a list of values kept in insertion order, and duplicate values are kept.
 */
using System.Collections.Generic;

namespace Talrotro.OfficeTools.WPF.Controls.Utils {
    /**
	 * This class is a dictionary that maps one key to possibly multiple values
	 */
    public class MultiMap<K, V> {
        private Dictionary<K, List<V>> _dictionary = new Dictionary<K, List<V>>();

        public void Add(K key, V value) {
            List<V> list;
            if (_dictionary.TryGetValue(key, out list)) {
                list.Add(value);
            } else {
                list = new List<V>();
                list.Add(value);
                _dictionary[key] = list;
            }
        }

        public IEnumerable<K> Keys => _dictionary.Keys;

        /// <summary>
        /// Reading a missing key creates and stores an empty list, so the key then appears in Keys,
        /// and items added to the returned list are stored in the map.
        /// </summary>
        public List<V> this[K key] {
            get {
                List<V> list;
                if (!_dictionary.TryGetValue(key, out list)) {
                    list = new List<V>();
                    _dictionary[key] = list;
                }
                return list;
            }
        }
    }
}
