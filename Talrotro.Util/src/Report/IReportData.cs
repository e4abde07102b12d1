namespace Talrotro.Util.Report
{
    /// <summary>
    /// Represents a data which is rendered in one report fragment.
    /// It is up to the renderer to determne the
    /// destination cells for each value using information about the parameters of the
    /// definition, the layout index and data passed as parameters.
    /// </summary>
    public interface IReportData
    {
        /// <summary>
        /// Returns the number of columns
        /// </summary>
        int Columns { get; }

        /// <summary>
        /// Returns the number of rows.
        /// </summary>
        int Rows { get; }

        /// <summary>
        /// Returns the cell
        /// </summary>
        /// <param name="column">0-based column cofset from this.Columns - 1 (at rendering sense)</param>
        /// <param name="row">0-based row offset from this.Rows - 1 (at rendering sense)</param>
        object this[int column, int row] { get; }
    }
}
