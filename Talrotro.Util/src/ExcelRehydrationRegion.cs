using Talrotro.Util.Excel;
using Talrotro.Util.Report;
using Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace Talrotro.Util
{
    /// <summary>
    /// Calls macros in the open workbook to get the rehydration region for a cell and function.
    /// </summary>
    public class ExcelRehydrationRegion
    { 
        #region fields
        private readonly Application app;
        private const string FUNC_GET_REHYDRATION_REGION = "BBGetRehydrationRegion";
        private const string FUNC_GET_REHYDRATION_REGION_BDH_BDS = "BBGetRehydrationRegionBDHBDS";
        #endregion

        #region Constructor
        /// <summary>
        /// To initialize the class to use the app
        /// </summary>
        /// <param name="app">the application</param>
        public ExcelRehydrationRegion(Application app)
        {
            this.app = app;
        }
        #endregion

        #region methods
        /// <summary>
        /// Gets Rehydraion region.
        /// </summary>
        /// <param name="address">cell address</param>
        /// <param name="function">function to parse</param>
        /// <returns> rehydration region as string</returns>
        public string GetRehydrationRegion(string address, string function)
        {

            // Application.Run takes a macro name and exactly 30 optional arguments; the unused
            // ones are filled with Missing.Value. The result is null if the macro does not return
            // a string.
            return app.Run(FUNC_GET_REHYDRATION_REGION, address, function, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value, Missing.Value,Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value) as string;
        }
        /// <summary>
        /// Gets Rehydraion region for BDH and BDS.
        /// </summary>
        /// <param name="address">cell address</param>
        /// <param name="function">function to parse</param>
        /// <returns> rehydration region as string</returns>
        public string GetRehydrationRegionBDHBDS(string address, string function)
        {

            // Same call pattern as above, using the BDH/BDS variant of the macro.
            return app.Run(FUNC_GET_REHYDRATION_REGION_BDH_BDS, address, function, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                           Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value) as string;
        }
        #endregion
    }
}
