/*
 * Shows a contiguous run of the underlying report's rows, from startRow to endRow inclusive,
 * together with all of its columns.
 */
namespace Talrotro.Util.Report
{
    public class ReportDataRowSubset : IReportData
    {
        private readonly IReportData underlying;

        private readonly int startRow;

        private readonly int endRow;

        public ReportDataRowSubset(IReportData underlying, int startRow)
            : this(underlying, startRow, -1)
        {
        }

        public ReportDataRowSubset(IReportData underlying, int startRow, int endRow)
        {
            this.underlying = underlying;
            this.startRow = startRow;
            this.endRow = endRow;
        }

        public int Columns
        {
            get { return this.underlying.Columns; }
        }

        public int Rows
        {
            // A negative end means the last row. With 10 underlying rows, start 1 gives 9 rows and
            // end 3 gives 3; row 0 here reads underlying row startRow.
            get { return ((this.endRow >= 0) ? this.endRow : this.underlying.Rows - 1) - this.startRow + 1; }
        }

        public object this[int column, int row]
        {
            get { return this.underlying[column, row + this.startRow]; }
        }
    }
}
