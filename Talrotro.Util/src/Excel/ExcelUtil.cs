using System;
using System.IO;
using System.Reflection;
using _Excel = Microsoft.Office.Interop.Excel;
using NLog;

namespace Talrotro.Util.Excel
{
    /// <summary>
    /// Excel helper methods Excel
    /// </summary>
    public static class ExcelUtil
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// COM HRESULTs that Excel returns while it is busy, in edit mode or unavailable, compared
        /// against COMException.ErrorCode.
        /// </summary>
        public const int EXCEL_INTERRUPTED = -2146777998;
        public const int EXCEL_MSG_RETRY = -2147417846;
        public const int EXCEL_LANGUAGE_CONFILT_ERROR = -2147319784;
        public const int EXCEL_APP_DEFINED_ERROR = -2146827284;
        public const int EXCEL_IN_EDITTING_MODE = -2147418111;
        public const int EXCEL_MK_E_UNAVAILABLE = -2147221021;

        /// <summary>
        /// Opens a blank workbook so the instance has an active book, then opens each add-in file
        /// by its full path.
        /// </summary>
        public static _Excel.Application StartAutomation(bool visible, params String[] addins)
        {
            _Excel.Application excel = new _Excel.ApplicationClass();

            try
            {
                excel.Visible = visible;
                _Excel.Workbooks books = null;
                _Excel.Workbook book = null;

                try
                {
                    books = excel.Workbooks;
                    book = books.Add(Missing.Value);

                    foreach (String addin in addins)
                    {
                        books.Open(Path.GetFullPath(addin), Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    }
                }
                finally
                {
                    // Only the local references to the book and workbooks are released; the
                    // workbooks themselves stay open in Excel.
                    ExcelUtil.Release(ref book);
                    ExcelUtil.Release(ref books);
                }

                return excel;
            }
            catch
            {
                // If setup fails, the Excel reference is released and the exception is rethrown;
                // Quit is not called.
                ExcelUtil.Release(ref excel);
                throw;
            }
        }

        public static _Excel.Application StartAutomation(bool visible, bool interactive, bool displayAlerts, params String[] addins)
        {
            _Excel.Application excel = new _Excel.ApplicationClass();

            try
            {
                excel.Visible = visible;
                excel.Interactive = interactive;
                excel.DisplayAlerts = displayAlerts;
                _Excel.Workbooks books = null;
                _Excel.Workbook book = null;

                try
                {
                    books = excel.Workbooks;
                    book = books.Add(Missing.Value);

                    foreach (String addin in addins)
                    {
                        books.Open(Path.GetFullPath(addin), Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    }
                }
                finally
                {
                    ExcelUtil.Release(ref book);
                    ExcelUtil.Release(ref books);
                }

                return excel;
            }
            catch
            {
                ExcelUtil.Release(ref excel);
                throw;
            }
        }

        /// <summary>
        /// Starts an invisible Excel automation without add-ins.
        /// </summary>
        /// <returns>An Excel automation object.</returns>
        public static _Excel.Application StartAutomation()
        {
            return StartAutomation(false);
        }


        /// <summary>
        /// Stops the Excel automation.
        /// </summary>
        /// <param name="excel">The excel automation.</param>
        public static void StopAutomation(ref _Excel.Application excel)
        {
            // Alerts are turned off first so Quit cannot be held up by a save prompt.
            excel.DisplayAlerts = false;
            excel.Quit();
            Release(ref excel);
        }


        /// <summary>
        /// Releases the COM object. Set the pointer to null.
        /// </summary>
        /// <typeparam name="OBJ">The type of the COM object.</typeparam>
        /// <param name="objectRef">The COM object.</param>
        public static void Release<OBJ>(ref OBJ objectRef)
            where OBJ : class
        {
            COMMarshaller.ReleaseObject(objectRef);
            objectRef = null;
        }


        /// <summary>
        /// Releases the specified Excel application. Sets the reference to null.
        /// </summary>
        /// <param name="application">The Excel application.</param>
        public static void Release(ref _Excel.Application application)
        {
            COMMarshaller.ReleaseObject(application);
            application = null;
        }


        /// <summary>
        /// Releases the specified Excel workbooks. Sets the reference to null.
        /// </summary>
        /// <param name="workbooks">The Excel workbooks.</param>
        public static void Release(ref _Excel.Workbooks workbooks)
        {
            COMMarshaller.ReleaseObject( workbooks );
            workbooks = null;
        }


        /// <summary>
        /// Releases the specified Excel workbook. Sets the reference to null.
        /// </summary>
        /// <param name="book">The Excel workbook.</param>
        public static void Release(ref _Excel.Workbook book)
        {
            COMMarshaller.ReleaseObject( book );
            book = null;
        }


        /// <summary>
        /// Releases the specified Excel sheets. Sets the reference to null.
        /// </summary>
        /// <param name="sheets">The Excel sheets.</param>
        public static void Release(ref _Excel.Sheets sheets)
        {
            COMMarshaller.ReleaseObject( sheets );
            sheets = null;
        }


        /// <summary>
        /// Releases the specified Excel sheet. Sets the reference to null.
        /// </summary>
        /// <param name="sheet">The Excel sheet.</param>
        public static void Release(ref _Excel.Worksheet sheet)
        {
            COMMarshaller.ReleaseObject( sheet );
            sheet = null;
        }


        /// <summary>
        /// Releases the specified Excel range. Sets the reference to null.
        /// </summary>
        /// <param name="range">The Excel range.</param>
        public static void Release(ref _Excel.Range range)
        {
            COMMarshaller.ReleaseObject( range );
            range = null;
        }


        /// <summary>
        /// Releases any other COM object. Sets the reference to null.
        /// </summary>
        /// <param name="obj">The any COM object.</param>
        public static void Release(ref Object obj)
        {
            COMMarshaller.ReleaseObject( obj );
            obj = null;
        }

        /// <summary>
        /// Requests an absolute address in A1 style.
        /// </summary>
        public static ExcelAddress GetAddress( _Excel.Range range )
        {
            return new ExcelAddress( range.get_AddressLocal( Missing.Value, Missing.Value, _Excel.XlReferenceStyle.xlA1, true, Missing.Value ), false );
        }

        public static string Evaluate(_Excel.Worksheet sheet, string range)
        {
            _Excel.Range excelRange = null;
            try
            {
                excelRange = sheet.get_Range(range, Missing.Value);
                // An empty cell has a null Value2 and yields null; the range is released in finally.
                Object value = excelRange.Value2;
                return value == null ? null : value.ToString();
            }
            finally
            {
                ExcelUtil.Release(ref excelRange);
            }
        }

        public static void SetFormula( _Excel.Application excel, ExcelAddress range, Object data ) {
            SetFormula(excel, range, data, false);
        }

        public static void SetFormula( _Excel.Application excel, ExcelAddress range, Object data, bool clearFormulaArray ) {
            _Excel.Range xrange = null;
            try {
                xrange = excel.get_Range(range.ToString(), Missing.Value);
                // Clearing FormulaArray first lets a cell that belongs to an array formula take a
                // plain formula.
                if (clearFormulaArray) {
                    xrange.FormulaArray = null;
                }
                xrange.Formula = data;
            }
            finally {
                ExcelUtil.Release( ref xrange );
            }
        }

        public static Object GetNumberFormat(_Excel.Application excel, ExcelAddress range)
        {
            _Excel.Range xrange = null;
            try
            {
                xrange = excel.get_Range(range.ToString(), Missing.Value);
                return xrange.NumberFormat;
            }
            finally
            {
                ExcelUtil.Release(ref xrange);
            }
        }
    }
}
