/*
 * Table data: column descriptions plus rows stored as object arrays. Enumerating it yields the
 * rows, which is what the grid and list controls bind their index paths to.
 */
using System.Collections;
using System.Collections.Generic;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public class DataMatrix : IEnumerable
    {
        public List<MatrixColumn> Columns { get; set; } = new List<MatrixColumn>();

        public List<object[]> Rows { get; set; } = new List<object[]>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new GenericEnumerator(Rows.ToArray());
        }
    }
}
