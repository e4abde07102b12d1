using System;

namespace Talrotro.Util.Collections
{
    public class StringListArray : IStringList
    {
        private readonly Array list;

        public StringListArray(Array list)
        {
            this.list = list;
        }

        /// <summary>
        /// Number of elements in the list.
        /// </summary>
        public int Count
        {
            get { return list.Length; }
        }

        /// <summary>
        /// Retrieves a particular element. The index must
        /// be between 0 and Count - 1.
        /// </summary>
        public string this[int index]
        {
            // Throws on a null element, since ToString is called on it.
            get { return list.GetValue(index).ToString(); }
        }
    }
}
