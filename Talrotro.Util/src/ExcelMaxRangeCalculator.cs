/*
 * Derives Excel's maximum row and column counts from a version string. The text before the first
 * '.', or if there is none the first ',', is read as the major version, and 12 or above selects
 * the larger grid.
 */
using System;
using System.Globalization;

namespace Talrotro.Util
{
    public class ExcelMaxRangeCalculator
    {
        public ExcelMaxRangeCalculator(string version)
        {
            int i = version.IndexOf('.');
            if (i >= 0)
            {
                version = version.Substring(0, i);
            }
            else
            {
                i = version.IndexOf(',');
                if (i >= 0)
                {
                    version = version.Substring(0, i);
                }
            }

            int MajorVersion = 0;
            try
            {
                // Non-numeric text leaves 0 and ends with the smaller limits; a number too large
                // for int raises OverflowException, which is not caught.
                MajorVersion = Int32.Parse(version, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {

            }
            var isExcel12 = false;
            if (MajorVersion == 0)
            {
                isExcel12 = (version == "12.0" || version == "14.0" || version == "15.0");
            }
            else
            {
                isExcel12 = MajorVersion >= 12;
            }
            if (isExcel12)
            {
                // 1024 * 1024 = 1,048,576, so 16.0 gives 1,048,576 rows by 16,384 columns, while
                // 11,0 gives 65,536 by 256.
                _maxNumRows = Convert.ToInt32(1024 * 1024);
                _maxNumColumns = 16384;
            }
            else
            {
                _maxNumRows = 65536;
                _maxNumColumns = 256;    // 2^8
            }
        }
        private int _maxNumRows;
        public int MaxNumRows
        {
            get { return _maxNumRows; }
        }

        private int _maxNumColumns;
        public int MaxNumColumns
        {
            get { return _maxNumColumns; }
        }

    }
}
