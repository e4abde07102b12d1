/*
 * Shows a contiguous run of the underlying report's columns, from startColumn to endColumn
 * inclusive, together with all of its rows.
 */
namespace Talrotro.Util.Report
{
    public class ReportDataColumnSubset : IReportData
    {
        private readonly IReportData underlying;

        private readonly int startColumn;

        private readonly int endColumn;

        public ReportDataColumnSubset(IReportData underlying, int startColumn)
            : this(underlying, startColumn, -1)
        {
        }

        public ReportDataColumnSubset(IReportData underlying, int startColumn, int endColumn)
        {
            this.underlying = underlying;
            this.startColumn = startColumn;
            this.endColumn = endColumn;
        }

        public int Columns
        {
            // A negative end means the last column. With 10 underlying columns, start 2 gives 8
            // columns and end 4 gives 3; column 0 here reads underlying column startColumn.
            get { return ((this.endColumn >= 0) ? this.endColumn : this.underlying.Columns - 1) - this.startColumn + 1; }
        }

        public int Rows
        {
            get { return this.underlying.Rows; }
        }

        public object this[int column, int row]
        {
            get { return this.underlying[column + this.startColumn, row]; }
        }
    }
}
