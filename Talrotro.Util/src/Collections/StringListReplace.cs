/*
 * Overlays a single position of another string list with a fixed value and leaves the count and
 * all other entries as they are.
 */
namespace Talrotro.Util.Collections
{
    public class StringListReplace : IStringList
    {
        private readonly IStringList underlying;
        private readonly int indexToReplace;
        private readonly string value;

        public StringListReplace(IStringList underlying, int indexToReplace, string value)
        {
            this.underlying = underlying;
            this.indexToReplace = indexToReplace;
            this.value = value;
        }

        public int Count
        {
            get
            {
                return this.underlying.Count;
            }
        }

        public string this[int index]
        {
            get
            {
                // This check runs before delegating, so asking for indexToReplace returns value
                // even if that index lies outside the underlying list; every other index goes to
                // the underlying list.
                if (index == this.indexToReplace)
                {
                    return this.value;
                }
                return this.underlying[index];
            }
        }
    }
}
