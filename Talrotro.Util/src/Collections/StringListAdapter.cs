/*
 * Wraps a string array as an IStringList and offers two helpers over any IStringList. Find returns
 * the first index that holds an equal string, or null when none does. AreEqual compares the counts
 * first, then compares the elements position by position.
 */
using System;

namespace Talrotro.Util.Collections
{
	public class StringListAdapter : IStringList
	{
		/// <summary>
		/// Stored as passed, not copied, so later changes to the array show through.
		/// </summary>
		private readonly string[] list;

		public StringListAdapter(params string[] list)
		{
			this.list = list;
		}

		public int Count
		{
			get { return list.Length; }
		}

		public string this[int index]
		{
			get { return list[index]; }
		}

		public static int? Find(IStringList list, string value)
		{
			int count = list.Count;
			
			for (int i = 0; i < count; i++)
			{
				// String == compares by ordinal, case-sensitive value, and a null value matches a
				// null element.
				if (list[i] == value)
				{
					return i;
				}
			}

			return null;
		}

		public static bool AreEqual(IStringList left, IStringList right)
		{
			int count = left.Count;

			if (count != right.Count)
			{
				return false;
			}

			for (int i = 0; i < count; i++)
			{
				if (left[i] != right[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
