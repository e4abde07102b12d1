/*
 * Walks an array of "key=value" strings as KeyValue pairs and skips blank entries. MoveNext must
 * run before Current, and Current splits the current entry on every '='.
 */
namespace Talrotro.Util.Collections
{
    public class KeyEqualsValueReader : IKeyValueReader
    {
        private readonly string[] pairs;
        private int currentPair;

        public KeyEqualsValueReader(params string [] pairs)
        {
            this.pairs = pairs;
            this.currentPair = -1;
        }

        public KeyValue Current
        {
            get
            {
                // Exactly one '=' is required: "a=" gives key "a" and value "", while "a=b=c" or
                // "abc" throw KeyValueReaderException.
                string[] tokens = CurrentToken.Split('=');
                if (tokens.Length != 2)
                {
                    throw new KeyValueReaderException();
                }
                string key = tokens[0];
                string value = tokens[1];
                return new KeyValue(key, value);
            }
        }

        public bool MoveNext()
        {
            // The index starts at -1, so the first call checks index 0; whitespace-only entries
            // are passed over.
            while (++currentPair < pairs.Length)
            {
                if (CurrentToken.Trim() != string.Empty)
                {
                    return true;
                }
            }
            return false;
        }

        private string CurrentToken
        {
            get { return pairs[currentPair]; }
        }
    }
}
