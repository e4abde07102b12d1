/*
 * Presents an IStringList with one position hidden, without copying: Count is one less, and
 * indexes at or past the excluded position shift up by one.
 */
namespace Talrotro.Util.Collections
{
	public class StringListExclude : IStringList
	{
		private readonly IStringList underlying;
		private readonly int indexToExclude;

		public StringListExclude(IStringList underlying, int indexToExclude)
		{
			this.underlying = underlying;
			this.indexToExclude = indexToExclude;
		}

		public int Count
		{
			get { return underlying.Count - 1; }
		}

		public string this[int index]
		{
			// Excluding 1 from [a,b,c] maps index 0 to a and index 1 to c.
			get { return underlying[index < indexToExclude ? index : index + 1]; }
		}
	}
}
