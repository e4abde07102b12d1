using System.Reflection;
using Talrotro.Util.Excel;
using Talrotro.Util.Report;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
    /// <summary>
    /// Reads values or formulas for a range by running the workbook macros GetValues and
    /// GetFormulas.
    /// </summary>
    public class ExcelCellContentRetriever
    { 
        #region fields
        private readonly Application app;
        const string FUNC_GET_VALUES = "GetValues";
        const string FUNC_GET_FORMULAS = "GetFormulas";
        #endregion
        #region Constructor
        /// <summary>
        /// to contruct the class
        /// </summary>
        /// <param name="app">the application</param>
        public ExcelCellContentRetriever(Application app)
        {
            this.app = app;
        }
        #endregion
        #region methods
        /// <summary>
        /// To get the cell values and return report data adaptor
        /// </summary>
        /// <param name="range">range of cells to parse</param>
        /// <returns> report data adaptor</returns>
        public ReportDataAdaptor GetValuesReport(ExcelAddress range)
        {
            return CallVBAFunctionReport(FUNC_GET_VALUES, range);
        }
        /// <summary>
        /// To get forlumns of cell and return report data adaptor
        /// </summary>
        /// <param name="range">range of cells to parse</param>
        /// <returns> report data adaptor</returns>
        public ReportDataAdaptor GetFormulasReport(ExcelAddress range)
        {
            return CallVBAFunctionReport(FUNC_GET_FORMULAS, range);
        }
        /// <summary>
        /// To get cell values
        /// </summary>
        /// <param name="range">range of cells to parse</param>
        /// <returns> result object</returns>
        public object GetValues(ExcelAddress range)
        {
            return CallVBAFunction(FUNC_GET_VALUES, range);
        }
        /// <summary>
        /// To get cell formulas
        /// </summary>
        /// <param name="range">range of cells to parse</param>
        /// <returns> result object</returns>
        public object GetFormulas(ExcelAddress range)
        {
            return CallVBAFunction(FUNC_GET_FORMULAS, range);
        }
        /// <summary>
        /// Call vba function
        /// </summary>
        /// <param name="function">function to parse</param>
        /// <param name="address">cell address</param>
        /// <returns>parsing result</returns>
        private object CallVBAFunction(string function, ExcelAddress address)
        {
            // The address goes to the macro as text; the other 29 of Run's 30 arguments are
            // Missing.Value.
            return app.Run(function,
                            address.ToString(),
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value);
        }

        /// <summary>
        /// To Call VBA function and return repor data adaptor
        /// </summary>
        /// <param name="function">function to parse</param>
        /// <param name="address">cell address</param>
        /// <returns>repor data adaptor</returns>
        private ReportDataAdaptor CallVBAFunctionReport(string function, ExcelAddress address)
        {
            object result = CallVBAFunction(function, address);

            // A multi-cell result comes back as an array and is cast to a two-dimensional array;
            // any other array shape would throw on the cast.
            if (result is System.Array)
            {
                return new ReportDataAdaptor((object[,])result);
            }

            // A single value is wrapped as a one-element array.
            return new ReportDataAdaptor(new[] {result}, true);
        }
        #endregion
    }
}
