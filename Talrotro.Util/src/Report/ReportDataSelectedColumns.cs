/*
 * Picks and orders columns of an underlying report by index: column i reads underlying column
 * columns[i]. For example {3, 0} shows column 3 and then column 0, and an index may appear more
 * than once.
 */
namespace Talrotro.Util.Report
{
    public class ReportDataSelectedColumns : IReportData
    {
        private readonly IReportData underlying;

        private readonly int[] columns;
        
        public ReportDataSelectedColumns(IReportData underlying, int[] columns)
        {
            this.underlying = underlying;
            this.columns = columns;
        }

        public int Columns
        {
            get { return this.columns.Length; }
        }

        public int Rows
        {
            get { return this.underlying.Rows; }
        }

        public object this[int column, int row]
        {
            get { return this.underlying[this.columns[column], row]; }
        }
    }
}
