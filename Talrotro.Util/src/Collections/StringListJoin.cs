/*
 * Presents two string lists as one, with the second list's entries following the first's.
 */
namespace Talrotro.Util.Collections
{
    public class StringListJoin : IStringList
    {
        private readonly IStringList first;
        private readonly IStringList second;

        public StringListJoin(IStringList first, IStringList second)
        {
            this.first = first;
            this.second = second;
        }

        public int Count
        {
            get { return first.Count + second.Count; }
        }

        public string this[int index]
        {
            get
            {
                // Indexes at or past first.Count shift into the second list: with first.Count 3,
                // index 4 reads second[1].
                if (index >= first.Count)
                {
                    return second[index - first.Count];
                }
                else
                {
                    return first[index];
                }
            }
        }
    }
}
