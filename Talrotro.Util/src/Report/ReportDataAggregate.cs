/*
 * Collapses a whole underlying report into a single cell that holds one string. Cells are joined
 * with the column separator and rows with the row separator, and the text is cut to the limit when
 * one is set. Dates with no time part use the culture's short date form and other dates use its
 * short date and time form; every other value is appended through its own ToString. The string is
 * rebuilt from the underlying data on every read.
 */
using System;
using System.Globalization;
using System.Text;

namespace Talrotro.Util.Report
{
    using NLog;

    public class ReportDataAggregate : IReportData
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        private readonly IReportData underlying;

        private readonly CultureInfo formattingCulture;

        private readonly string columnSeparator;
        private readonly string rowSeparator;
        /// <summary>
        /// Null means no cut. The write-only Limit property can change it, and later reads use the
        /// new value. A negative value makes Substring throw.
        /// </summary>
        private int? limit;

        public ReportDataAggregate(IReportData underlying, CultureInfo formattingCulture, string columnSeparator, string rowSeparator, int? limit)
        {
            this.underlying = underlying;
            this.formattingCulture = formattingCulture;
            this.rowSeparator = rowSeparator;
            this.columnSeparator = columnSeparator;
            this.limit = limit;
        }

        public int Columns
        {
            get { return 1; }
        }

        public int Rows
        {
            get { return 1; }
        }

        public int? Limit
        {
            set { this.limit = value; }
        }

        /// <summary>
        /// The column and row arguments are ignored, so every index returns the same aggregate.
        /// Example: cells a,b / c,d with "," and ";" give "a,b;c,d", and a limit of 5 gives
        /// "a,b;c".
        /// </summary>
        public object this[int column, int row]
        {
            get
            {
                StringBuilder aggregation = new StringBuilder();
                for (int r = 0; r < this.underlying.Rows; r++)
                {
                    if (r != 0) aggregation.Append(this.rowSeparator);
                    for (int c = 0; c < this.underlying.Columns; c++)
                    {
                        if (c != 0) aggregation.Append(this.columnSeparator);
                        Object item = this.underlying[c, r];
                        // A boxed DateTime unboxes to DateTime?. Any other type, and null, gives
                        // null and takes the plain append branch, where a null cell adds nothing.
                        DateTime? dateValue = item as DateTime?;
                        if (dateValue != null)
                        {
                            LOGGER.Trace("ReportDataAggregate, object this[,]: dateValue is NOT null");
                            if (dateValue.Value.TimeOfDay == TimeSpan.Zero)
                            {
                                LOGGER.Trace("ReportDataAggregate, object this[,]: dt.TimeOfDay == TimeSpan.Zero");
                                LOGGER.Trace(formatProvider: this.formattingCulture, message: "ReportDataAggregate, object this[,]: {0:d}", args: dateValue);
                                aggregation.AppendFormat(provider: this.formattingCulture, format: "{0:d}", arg0: dateValue);
                            }
                            else
                            {
                                LOGGER.Trace("ReportDataAggregate, object this[,]: dt.TimeOfDay != TimeSpan.Zero");
                                LOGGER.Trace(formatProvider: this.formattingCulture, message: "ReportDataAggregate, object this[,]: {0:g}", args: dateValue);
                                aggregation.AppendFormat(provider: this.formattingCulture, format: "{0:g}", arg0: dateValue);
                            }
                        }
                        else
                        {
                            LOGGER.Trace("ReportDataAggregate, object this[,]: dateValue IS null");
                            aggregation.Append(item);
                        }

                    }
                }
                String aggregationString = aggregation.ToString();
                if ((this.limit == null) || (aggregationString.Length <= this.limit)) return aggregationString;
                else return aggregationString.Substring(0, this.limit.Value);
            }
        }
    }
}
