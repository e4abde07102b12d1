namespace Talrotro.Util.Collections
{
    /// <summary>
    /// Encapsulates a string list that is part of another string list.
    /// </summary>
    public class StringListSubset : IStringList
    {
        /// <summary>
        /// Index 0 maps to underlying[start]; start must not be greater than the underlying Count.
        /// </summary>
        private readonly IStringList underlying;
        private readonly int start;
        
        public StringListSubset(IStringList underlying, int start)
        {
            this.underlying = underlying;
            this.start = start;
        }

        public int Count
        {
            get { return underlying.Count - start; }
        }

        public string this[int index]
        {
            get { return underlying[index + start]; }
        }
    }
}
