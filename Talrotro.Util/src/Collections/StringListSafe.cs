/*
 * Returns a fallback string for indexes from the underlying count up to safeLength, while Count
 * still reports only the underlying entries.
 */
namespace Talrotro.Util.Collections
{
    public class StringListSafe : IStringList
    {
        private readonly IStringList underlying;
        private readonly int safeLength;
        private readonly string safeValue;

        public StringListSafe(IStringList underlying, int safeLength, string safeValue)
        {
            this.underlying = underlying;
            this.safeLength = safeLength;
            this.safeValue = safeValue;
        }

        public int Count
        {
            get { return underlying.Count; }
        }

        public string this[int index]
        {
            get
            {
                // Example: with 3 entries and safeLength 5, indexes 3 and 4 give safeValue, and
                // index 5 goes to the underlying list.
                return (index < underlying.Count || index >= safeLength) ? underlying[index] : safeValue;
            }
        }
    }
}
