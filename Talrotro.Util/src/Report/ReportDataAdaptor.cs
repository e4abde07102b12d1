/*
 * Presents a two-dimensional object array as report data, reading it column first even though the
 * array is stored row first. It can also convert any report data back into a plain array of
 * display values. Reads are shifted by the array's lower bounds, so index 0 maps to the first
 * element even when the array does not start at zero.
 */
using System;

namespace Talrotro.Util.Report
{
    public class ReportDataAdaptor : IReportData
    {
        private readonly Object[,] data;

		private readonly int lowerBoundRow;
		private readonly int lowerBoundCol;

        public ReportDataAdaptor(Object[,] data)
        {
            this.data = data;

			lowerBoundRow = data.GetLowerBound(0) ;
			lowerBoundCol = data.GetLowerBound(1) ;

        }

        public ReportDataAdaptor(Object[] data, Boolean treatAsRowset) : this(BuildReport(data, treatAsRowset))
        {
        }

        private static Object[,] BuildReport(Object[] data, Boolean treatAsRowset)
        {
            // With treatAsRowset the values run down one column (length rows by 1); otherwise they
            // run across one row (1 by length). Three values give a 3x1 or a 1x3 array.
            Object[,] report = new Object[treatAsRowset ? data.Length : 1, treatAsRowset ? 1 : data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                report[treatAsRowset ? i : 0, treatAsRowset ? 0 : i] = data[i];
            }
            return report;
        }

        public int Columns
        {
            get { return this.data.GetLength(1); }
        }

        public int Rows
        {
            get { return this.data.GetLength(0); }
        }

        public object this[int column, int row]
        {
            get { return this.data[this.lowerBoundRow + row, this.lowerBoundCol + column]; }
        }

        public static object[,] ToArray(IReportData reportData)
        {
            var rows = reportData.Rows;
            var columns = reportData.Columns;
            var arr = new object[rows, columns];

            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    var value = reportData[c, r];
                    // Only a boxed double matches here. It becomes text with two decimals and
                    // group separators in the current culture, so 1234.5 gives "1,234.50" under
                    // en-US, and NaN becomes null. Boxed float or int values are copied unchanged.
                    if (value is double)
                    {
                        var doubleValue = Convert.ToDouble(value);
                        if (Double.IsNaN(doubleValue))
                        {
                            arr[r, c] = null;
                        }
                        else
                        {
                            arr[r, c] = doubleValue.ToString("N2");
                        }
                    }
                    else
                        arr[r, c] = value;
                }
            }

            return arr;
        }
    }
}
