/*
 * Wraps report data so that formula strings come out with their first function call emptied of
 * arguments; for example "=SUM(A1:A3)" becomes "=SUM()".
 */
using System;

namespace Talrotro.Util.Report
{
    public class ReportDataFormulaTruncater : IReportData
    {
        private readonly IReportData underlying;

        public ReportDataFormulaTruncater(IReportData underlying)
        {
            this.underlying = underlying;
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
                var formulaValue = value as String;
                if (formulaValue != null)
                {
                    // Only strings starting with '=' that call a function are cut. Other values,
                    // empty strings and formulas without "(" pass through unchanged.
                    if (formulaValue.Length > 0 && formulaValue[0] == '=' && formulaValue.IndexOf('(') >= 0)
                    {
                        // Everything after the first "(" is dropped, nested calls included, so
                        // "=IF(A1,B(2))" gives "=IF()". Text before the parenthesis is kept, so
                        // "=1+ROUND(A1)" gives "=1+ROUND()".
                        int index = formulaValue.IndexOf('(');
                        value = formulaValue.Substring(0, index + 1) + ")";
                    }
                }
                return value;
            }
        }
    }
}
