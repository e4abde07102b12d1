namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Represents the combined row and column indexes of a single cell
    /// in a two-dimensional table.
    /// </summary>
    public class CellTrackingInfo
    {
        /// <summary>
        /// Gets or sets the zero-based row index of this <see cref="CellTrackingInfo"/> instance
        /// in the two-dimensional table that contains it.
        /// </summary>
        /// <value>The zero-based row index of this <see cref="CellTrackingInfo"/> instance
        /// in the two-dimensional table that contains it.</value>
        public int RowIndex { get; set; }

        /// <summary>
        /// Gets or sets the zero-based column index of this <see cref="CellTrackingInfo"/> instance
        /// in the two-dimensional table that contains it.
        /// </summary>
        /// <value>The zero-based column index of this <see cref="CellTrackingInfo"/> instance
        /// in the two-dimensional table that contains it.</value>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Gets or sets whether or not the cell is on the left "edge" of a selection.
        /// </summary>
        public bool LeftBorderSelection { get; set; }

        /// <summary>
        /// Gets or sets whether or not the cell is on the top "edge" of a selection.
        /// </summary>
        public bool TopBorderSelection { get; set; }

        /// <summary>
        /// Gets or sets whether or not the cell is on the right side of "edge" of a selection.
        /// </summary>
        public bool RightBorderSelection { get; set; }

        /// <summary>
        /// Gets or sets whether or not the cell is on the bottom "edge" of a selection.
        /// </summary>
        public bool BottomBorderSelection { get; set; }

        /// <summary>
        /// Gets a <see cref="System.String"/>, suitable for use in debugging.
        /// </summary>
        /// <returns>A <see cref="System.String"/>, suitable for use in debugging.</returns>
        public override string ToString()
        {
            // Shows only the row and column; the four border flags are left out.
            return string.Format("[{0},{1}]", this.RowIndex, this.ColumnIndex);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="CellTrackingInfo"/>.
        /// </summary>
        /// <param name="obj">Obj.</param>
        /// <returns>bool.</returns>
        public override bool Equals(object obj)
        {
            // Only the row and column are compared; two cells that differ only in their border
            // flags are equal. Null fails the type test and gives false.
            if (obj is CellTrackingInfo)
            {
                CellTrackingInfo info = (CellTrackingInfo)obj;
                return this.RowIndex.Equals(info.RowIndex) && this.ColumnIndex.Equals(info.ColumnIndex);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public override int GetHashCode()
        {
            // Hashes the same two indexes that Equals compares. Row 2, column 5 gives 794 ^ 5 =
            // 799. Overflow of the multiplication wraps silently in the default unchecked context.
            // Changing either index while the instance is a key in a hashed collection makes it
            // unfindable.
            return (this.RowIndex * 397) ^ this.ColumnIndex;
        }
    }
}
