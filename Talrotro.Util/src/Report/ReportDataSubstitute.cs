/*
 * Overrides one cell of an underlying report with a fixed value and passes every other cell
 * through. The size stays that of the underlying report, so a substitute placed outside it is
 * never returned.
 */
using System;

namespace Talrotro.Util.Report
{
    public class ReportDataSubstitute : IReportData
    {
        private readonly IReportData underlying;

        private readonly int column;
        private readonly int row;

        private readonly Object substitute;

        public ReportDataSubstitute(IReportData underlying, int column, int row, Object substitute)
        {
            this.underlying = underlying;

            this.column = column;
            this.row = row;

            this.substitute = substitute;
        }

        public int Columns
        {
            get { return this.underlying.Columns; }
        }

        public int Rows
        {
            get { return this.underlying.Rows; }
        }

        public object this[int column, int row]
        {
            get
            {
                // At the substituted position the underlying cell is not read at all.
                if ((this.column == column) && (this.row == row)) return this.substitute;
                else return this.underlying[column, row];
            }
        }
    }
}
