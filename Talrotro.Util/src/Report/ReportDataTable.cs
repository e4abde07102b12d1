/*
 * Exposes a DataTable as report data, with columns and rows addressed by zero-based ordinal. A
 * null field reads as DBNull.Value, which ReportDataNullValue can replace.
 */
using System.Data;

namespace Talrotro.Util.Report
{
    public class ReportDataTable : IReportData
    {
        private readonly DataTable dataTable;

        public ReportDataTable(DataTable dataTable)
        {
            this.dataTable = dataTable;
        }

        public int Columns
        {
            get { return this.dataTable.Columns.Count; }
        }

        public int Rows
        {
            get { return this.dataTable.Rows.Count; }
        }

        public object this[int column, int row]
        {
            get
            {
                return this.dataTable.Rows[row][column];
            }
        }
    }
}
