/*
 * Transposes an underlying report: its rows become columns and its columns become rows, so cell
 * (column, row) reads the underlying cell (row, column).
 */
namespace Talrotro.Util.Report
{
    public class ReportDataInverted : IReportData
    {
        private readonly IReportData underlying;

        public ReportDataInverted(IReportData underlying)
        {
            this.underlying = underlying;
        }

        public int Columns
        {
            get { return this.underlying.Rows; }
        }

        public int Rows
        {
            get { return this.underlying.Columns; }
        }

        public object this[int column, int row]
        {
            get { return this.underlying[row, column]; }
        }
    }
}
