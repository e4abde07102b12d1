/*
 * Turns string cells of an underlying report into numbers or dates when they parse under the given
 * format provider. All other cells, and strings that parse as neither, pass through unchanged.
 */
using System;
using System.Globalization;

namespace Talrotro.Util.Report
{
    public class ReportDataStronglyTyped : IReportData
    {
        private readonly IReportData underlying;

        private readonly IFormatProvider formatProvider;

        public ReportDataStronglyTyped(IReportData underlying, IFormatProvider formatProvider)
        {
            this.underlying = underlying;
            this.formatProvider = formatProvider;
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
                String stringValue = value as String;
                if (stringValue != null)
                {
                    DateTime dateTime;
                    double doubleValue;

                    // Number parsing comes first, so a string that both parsers accept becomes a
                    // double. NumberStyles.Any also accepts currency symbols, group separators,
                    // parentheses and exponents, so "1,234.5" under an en-US provider gives
                    // 1234.5.
                    if (double.TryParse(stringValue, NumberStyles.Any, formatProvider, out doubleValue))
                    {
                        value = doubleValue;
                    }
                    else if (DateTime.TryParse(stringValue, formatProvider, DateTimeStyles.None, out dateTime))
                    {
                        value = dateTime;
                    }
                }
                return value;
            }
        }
    }
}
