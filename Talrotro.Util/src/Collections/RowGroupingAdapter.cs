/*
 * Records each parent row with its direct child rows in one dictionary and each child's parent in
 * a second, and AddChild keeps the two in step. ChildRange walks the first map recursively to
 * gather a parent and all its descendants, and Parent answers from the second map. Enumeration
 * yields the parent rows that were added.
 */
namespace Talrotro.Util.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates a dictionary that maps child rows to
    /// parent rows within some table. Used for table and row group
    /// containment.
    /// </summary>
    public class RowGroupingAdapter : IRowGrouping, IEnumerable<int>
    {
        /// <summary>
        /// Direct children per parent; the array may be null for a parent with none.
        /// </summary>
        private readonly Dictionary<int, int[]> parentRowKeyToChildRows;
        /// <summary>
        /// Reverse index; Dictionary.Add makes a child row that is already listed under any parent
        /// throw ArgumentException.
        /// </summary>
        private readonly Dictionary<int, int> childRowToParentRow;

        public RowGroupingAdapter()
        {
            parentRowKeyToChildRows = new Dictionary<int, int[]>();
            childRowToParentRow = new Dictionary<int, int>();
        }

        public void AddChild(int parentRow, int[] childRows)
        {
            // A parent row can be added only once.
            if (parentRowKeyToChildRows.ContainsKey(parentRow))
            {
                throw new InvalidOperationException(
                    string.Format("Duplicate parent row={0} specified in RowGroupingAdapter", parentRow));
            }

            parentRowKeyToChildRows.Add(parentRow, childRows);
            // A null array records the parent with no children and adds nothing to the reverse
            // index.
            if (childRows != null)
            {
                foreach (int childRow in childRows)
                {
                    childRowToParentRow.Add(childRow, parentRow);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return parentRowKeyToChildRows.Keys.GetEnumerator();
        }

        #region IEnumerable Members

        /// <summary>
        /// Yields only the parent rows passed to AddChild, in dictionary order, and never children
        /// that were not themselves added as parents.
        /// </summary>
        public IEnumerator<int> GetEnumerator()
        {
            return parentRowKeyToChildRows.Keys.GetEnumerator();
        }

        #endregion

        #region IRowGrouping Members

        public int[] ChildRange(int parentRow)
        {
            // The starting row must itself have been added as a parent, although rows nested below
            // it need not be.
            if (!parentRowKeyToChildRows.ContainsKey(parentRow))
            {
                throw new InvalidOperationException(
                    string.Format("Non existent parent row={0} specified in RowGroupingAdapter", parentRow));
            }

            // Example: after AddChild(1, [3, 2]) and AddChild(3, [4]), ChildRange(1) collects 1,
            // 3, 4, 2, and sorting returns [1, 2, 3, 4].
            List<int> childRangeList = new List<int>();
            AddChildRange(parentRow, childRangeList);

            childRangeList.Sort();
            return childRangeList.ToArray();
        }

        /// <summary>
        /// Returns null for rows never given as a child, including top-level parents.
        /// </summary>
        public int? Parent(int row)
        {
            int? retVal = null;
            if (childRowToParentRow.ContainsKey(row))
            {
                retVal = childRowToParentRow[row];
            }
            return retVal;
        }

        #endregion

        private void AddChildRange(int parentRow, List<int> childRangeList)
        {
            // The row itself is included, and children that are also parents are expanded in turn.
            childRangeList.Add(parentRow);
            int[] childRows;
            if (parentRowKeyToChildRows.TryGetValue(parentRow, out childRows) && childRows != null)
            {
                foreach (int childRow in childRows)
                {
                    AddChildRange(childRow, childRangeList);
                }
            }
        }
    }
}
