/*
 * Pairs keys[i] with values[i] from two parallel arrays, one KeyValue per MoveNext.
 */
namespace Talrotro.Util.Collections
{
    public class KeyValueArraysReader : IKeyValueReader
    {
        private readonly string[] keys;
        private readonly string[] values;
        int currentPair;

        public KeyValueArraysReader(string[] keys, string[] values)
        {
            // The lengths must match up front, since Current indexes both arrays with the same
            // position.
            if (keys.Length != values.Length)
            {
                throw new KeyValueReaderException();
            }
            this.keys = keys;
            this.values = values;
            this.currentPair = -1;
        }

        public KeyValue Current
        {
            get { return new KeyValue(keys[currentPair], values[currentPair]); }
        }

        public bool MoveNext()
        {
            // The index starts at -1, so the first call moves to 0; this returns false once it is
            // past the last key.
            return ++currentPair < keys.Length;
        }
    }
}
