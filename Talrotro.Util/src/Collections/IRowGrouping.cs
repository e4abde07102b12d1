/*
 * Describes a parent-child grouping of rows that can be enumerated as integer row indices.
 */
namespace Talrotro.Util.Collections
{
    using System.Collections.Generic;

    public interface IRowGrouping : IEnumerable<int>
    {
        int[] ChildRange(int parentRow);

        /// <summary>
        /// The nullable result leaves room for a row that has no parent.
        /// </summary>
        int? Parent(int row);
    }
}
