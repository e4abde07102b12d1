/*
 * Replaces null, NaN and DBNull cells of an underlying report with a chosen value, and also
 * adjusts early dates. Dates before 1 January 1900 become short date text in the current culture.
 * Dates in January and February 1900 move back one day, so 15 February 1900 reads as 14 February.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util.Report
{
    public class ReportDataNullValue : IReportData
    {
        private readonly IReportData underlying;

        private readonly object nullValue;

        public ReportDataNullValue(IReportData underlying, Object nullValue)
        {
            this.underlying = underlying;
            this.nullValue = nullValue;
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
                var value = this.underlying[column, row];
                if (value is DateTime)
                {
                    var dt = (DateTime)value;
                    if (dt < new DateTime(1900, 1, 1))
                    {
                        value = dt.ToShortDateString();
                    }
                    else if (dt < new DateTime(1900, 3, 1))
                    {
                        value = dt.AddDays(-1);
                    }
                }

                // Double.NaN.Equals matches a boxed NaN, which == would not, because Equals treats
                // NaN as equal to itself.
                return value == null || Double.NaN.Equals(value) || DBNull.Value.Equals(value) ? this.nullValue : value;
            }
        }
    }
}
