/*
 * Wraps a style report so that every cell reads as an int. The position (-1,-1) answers Dynamic
 * without consulting the wrapped report. Int values pass through, and anything else becomes 0;
 * sizes come straight from the wrapped report.
 */
using Talrotro.Util.Excel;
using Talrotro.Util.Report;

namespace Talrotro.ExpressData
{
    public class ReportDataExpressDataStyleGate : IReportData
    {
        private IReportData _underlying;
        public ReportDataExpressDataStyleGate(IReportData underlying)
        {
            _underlying = underlying;
        }
        public int Columns
        {
            get { return _underlying.Columns; }
        }

        public int Rows
        {
            get { return _underlying.Rows; }
        }

        public object this[int column, int row]
        {
            get
            {
                if (-1 == column && -1 == row)
                {
                    // return the global range as Dynamic XL calculates it
                    return ReportDataExcelType.Dynamic;
                }
                object o = _underlying[column, row];
                // Non-int values, such as the string.Empty a grid returns for a missing child,
                // become 0.
                if (!(o is int))
                {
                    return 0;
                }
                 return o;
            }
        }
    }
}
