/*
 * Passes the cells of an underlying report through unchanged, except in one test column. There a
 * predicate on the cell decides whether the same row's fallback column is read instead. The
 * fallback value is returned as it is, without being tested again, and the predicate runs on every
 * read of the test column.
 */
using System;

namespace Talrotro.Util.Report
{
    public class ReportDataColumnFallback : IReportData
    {
        private readonly IReportData underlying;

        private readonly Predicate<Object> fallbackRequired;

        private readonly int testColumn;
        private readonly int fallbackColumn;

        public ReportDataColumnFallback(IReportData underlying, Predicate<Object> fallbackRequired, int testColumn, int fallbackColumn)
        {
            this.underlying = underlying;
            this.fallbackRequired = fallbackRequired;
            this.testColumn = testColumn;
            this.fallbackColumn = fallbackColumn;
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
                Object value = this.underlying[column, row];
				if (column == this.testColumn && this.fallbackRequired(value)) value = this.underlying[this.fallbackColumn , row];
                return value;
            }
        }
    }
}
