/*
 * Pads an underlying report to at least the given size and never shrinks it. Any cell outside the
 * underlying data reads as the fill value.
 */
using System;

namespace Talrotro.Util.Report
{
    public class ReportDataFillExtra : IReportData
    {
        private readonly IReportData underlying;

        private readonly int columns;
        private readonly int rows;

        private readonly object fill;

        public ReportDataFillExtra(IReportData underlying, int columns, int rows, Object fill)
        {
            this.underlying = underlying;

            this.columns = columns;
            this.rows = rows;

            this.fill = fill;
        }

        public int Columns
        {
            // Example: an underlying report of 2 columns by 3 rows, with columns 5 and rows 2,
            // reports 5 columns and 3 rows; columns 2 to 4 read as fill.
            get { return Math.Max(this.columns, this.underlying.Columns); }
        }

        public int Rows
        {
            get { return Math.Max(this.rows, this.underlying.Rows); }
        }

        public object this[int column, int row]
        {
            get
            {
                if (column >= this.underlying.Columns || row >= this.underlying.Rows) return this.fill;
                else return this.underlying[column, row];
            }
        }
    }
}
