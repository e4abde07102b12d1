/*
 * Wraps another reader, trims whitespace from each key and value, and skips entries whose trimmed
 * key is empty.
 */
namespace Talrotro.Util.Collections
{
    public class KeyValueReaderTrim : IKeyValueReader
    {
        private readonly IKeyValueReader underlying;

        public KeyValueReaderTrim(IKeyValueReader underlying)
        {
            this.underlying = underlying;
        }

        public KeyValue Current
        {
            // Reads underlying.Current twice, once for the key and once for the value.
            get { return new KeyValue(Trim(underlying.Current.Key), Trim(underlying.Current.Value)); }
        }

        /// <summary>
        /// Skip empty keys
        /// </summary>
        public bool MoveNext()
        {
            while (underlying.MoveNext())
            {
                // Current here is the trimmed pair, so a key of "  " counts as empty and is
                // skipped.
                if (Current.Key != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Trim(string s)
        {
            return s.Trim();
        }
    }
}
