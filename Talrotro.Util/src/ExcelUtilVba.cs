/*
 * Wraps VBA macros running inside an Excel session so .NET code can call them as typed static
 * methods. Each method passes a fixed macro name and its own arguments, in order, to
 * Application.Run, and fills the remaining positional slots with the shared missing-value marker.
 * Where the macro returns something, the method casts, unboxes or `as`-converts it to the .NET
 * type it exposes. A few methods treat the return as a status code and pass it to Check, which
 * turns any nonzero integer into a VbeException. The class keeps no state of its own beyond that
 * one read-only marker.
 */
using System;
using System.Reflection;
using system = System;
using _Excel = Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
    /// <summary>
    /// A series of utility functions that help map from .NET to the Excel Visual Basic for Applications objects.
    /// </summary>
    public static class ExcelUtilVba
    {
        /// <summary>
        /// Missing.Value is the COM marker for an omitted optional argument. Every call below pads
        /// the unused Arg slots of Application.Run with it, so the macro receives only the leading
        /// values as real arguments. The field is static and read-only, so all calls share it
        /// without any per-call state.
        /// </summary>
        private static readonly object na = Missing.Value;
        
        /// <summary>
        /// A simple exception class for errors raised by Excel.
        /// </summary>
        public class VbeException : system.Runtime.InteropServices.COMException
        {
            /// <summary>
            /// Hands a fixed message and the macro's nonzero status to COMException, which stores
            /// the status as the exception's ErrorCode. Because the type derives from COMException,
            /// a handler written for COM failures from Run also catches the failures Check raises.
            /// </summary>
            public VbeException(int errorCode)
                : base("VBE error", errorCode) {
            }
        }

        /// <summary>
        /// Runs the macro with no arguments, so every Arg slot holds na. The result is cast
        /// directly to string: a null return gives null, but a return of any other type throws
        /// InvalidCastException.
        /// </summary>
        public static string GetUniqueId(_Excel.Application app)
        {
            return (string)app.Run("GetUniqueId", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The macro name here is TestForDuplicateChartName, not the method's own name. The result
        /// is unboxed to bool, so an empty return or a non-Boolean return throws instead of
        /// yielding false.
        /// </summary>
        public static bool TestForDuplicateXLChartName(_Excel.Application app, string chartName)
        {
            return (bool)app.Run("TestForDuplicateChartName", chartName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Runs the macro InsertChartFormula. Run passes arguments by position, so address, chart
        /// name and formula must stay in the order the macro declares its parameters.
        /// </summary>
        public static void RenderXLFormula(_Excel.Application app, string excelAddress, string chartName, string formula)
        {
            app.Run("InsertChartFormula", excelAddress, chartName, formula, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Sends four positional values, including the bool as a COM Boolean. No return value is
        /// read, so a failure shows up only if Run itself raises an exception.
        /// </summary>
        public static void CreateXLChart(_Excel.Application app, string excelAddress, bool sizeAndMoveWithCell, string chartName, string xmlProperties)
        {
            app.Run("CreateXLChart", excelAddress, sizeAndMoveWithCell, chartName, xmlProperties, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Runs the macro CreateExcelChart with the XML properties alone. This differs from
        /// CreateXLChart, which also sends an address, a sizing flag and a chart name.
        /// </summary>
        public static void CreateExcelChartV4(_Excel.Application app, string xmlProperties)
        {
            app.Run("CreateExcelChart", xmlProperties, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The macro's return is treated as a status and checked. Zero or an empty return passes;
        /// any other integer throws VbeException. Despite the Try prefix, failure is reported by
        /// exception, not by a return value.
        /// </summary>
        public static void TrySetNumberFormat(_Excel.Application app, string address, string format)
        {
            Check(app.Run("TrySetNumberFormat", address, format, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na));
        }

        /// <summary>
        /// Both arrays are sent whole as two arguments, and the macro does the pairing by index.
        /// One status comes back for the whole batch and goes through Check, so a nonzero code does
        /// not show which address failed.
        /// </summary>
        public static void TrySetNumberFormats(_Excel.Application app, string[] addresses, string[] formats)
        {
            Check(app.Run("TrySetNumberFormats", addresses, formats, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na));
        }

        /// <summary>
        /// ClearTalrotroGroup, ConfigureTalrotroGroup and SetTalrotroGroup each forward to the
        /// macro of the same name and ignore any return value.
        /// </summary>
        public static void ClearTalrotroGroup(_Excel.Application app, string range)
        {
            app.Run("ClearTalrotroGroup", range, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void ConfigureTalrotroGroup(_Excel.Application app)
        {
            app.Run("ConfigureTalrotroGroup", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetTalrotroGroup(_Excel.Application app, string range)
        {
            app.Run("SetTalrotroGroup", range, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The indent level is passed as a 32-bit integer. No range check is made here; any limit
        /// is applied by the macro or by Excel.
        /// </summary>
        public static void SetTalrotroIndent(_Excel.Application app, string address, int indentLevel)
        {
            app.Run("SetTalrotroIndent", address, indentLevel, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetTalrotroHyperlink(_Excel.Application app, string range, string link)
        {
            app.Run("SetTalrotroHyperlink", range, link, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetTalrotroComment(_Excel.Application app, string range, string comment)
        {
            app.Run("SetTalrotroComment", range, comment, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The hide flag is passed through unchanged. The same macro both hides and shows,
        /// depending on its value.
        /// </summary>
        public static void SetTalrotroHideRange(_Excel.Application app, string range, bool hide)
        {
            app.Run("SetTalrotroHideRange", range, hide, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Works like SetTalrotroHideRange, but takes a sheet name instead of a range address.
        /// </summary>
        public static void SetTalrotroHideSheet(_Excel.Application app, string sheetName, bool hide)
        {
            app.Run("SetTalrotroHideSheet", sheetName, hide, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The macro called is TalrotroDeleteSheetIfExists, which carries a prefix that the method
        /// name lacks.
        /// </summary>
        public static void DeleteSheetIfExists(_Excel.Application app, string sheetName)
        {
            app.Run("TalrotroDeleteSheetIfExists", sheetName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The protect flag both sets and clears protection. This overload names only a sheet; the
        /// next one adds a workbook name.
        /// </summary>
        public static void SetTalrotroProtectSheet(_Excel.Application app, string sheetName, bool protect)
        {
            app.Run("SetTalrotroProtectSheet", sheetName, protect, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Arguments go in the order workbook, sheet, flag, matching the position order of the
        /// macro's parameters.
        /// </summary>
        public static void SetTalrotroProtectWorkbookSheet(_Excel.Application app, string bookName, string sheetName, bool protect)
        {
            app.Run("SetTalrotroProtectWorkbookSheet", bookName, sheetName, protect, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetTalrotroButton(_Excel.Application app, string range, string action, string label)
        {
            app.Run("SetTalrotroButton", range, action, label, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetTalrotroSmartTag(_Excel.Application app, string range, string action)
        {
            app.Run("SetTalrotroSmartTag", range, action, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Runs BBGetVersion and casts the result directly to string. A non-string return throws
        /// InvalidCastException.
        /// </summary>
        public static string GetExcelVersion(_Excel.Application app)
        {
            return (string)app.Run("BBGetVersion", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Returns the workbook as a string. SetActiveWorkbook takes that same form, so a caller
        /// can read the active workbook here and restore it later.
        /// </summary>
        public static string GetActiveWorkbook(_Excel.Application app)
        {
            return (string)app.Run("BBGetActiveWorkbook", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Unboxes the return to bool, so the macro must return a Boolean. Anything else throws.
        /// </summary>
        public static bool IsActiveSheetProtected(_Excel.Application app)
        {
            return (bool)app.Run("IsActiveSheetProtected", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Uses a direct cast to object[], so any other return throws. Find and SheetsAddress use
        /// `as` instead and return null.
        /// </summary>
        public static object[] GetActiveCellFormulaAndData(_Excel.Application app, string address)
        {
            return (object[])app.Run("GetActiveCellFormulaAndData", address, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetActiveWorkbook(_Excel.Application app, string workbook)
        {
            app.Run("BBSetActiveWorkbook", workbook, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void ActivateActiveCell(_Excel.Application app)
        {
            app.Run("BBActivateActiveCell", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The cast unboxes the return into the enum. The macro's value must therefore arrive boxed
        /// as a 32-bit integer; a Double or any other type throws InvalidCastException.
        /// </summary>
        public static _Excel.XlCalculation GetCurrentCalc(_Excel.Application app)
        {
            return (_Excel.XlCalculation)app.Run("BBGetCurrentCalc", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The enum is boxed and sent to COM as its underlying integer value.
        /// </summary>
        public static void SetCurrentCalc(_Excel.Application app, _Excel.XlCalculation set)
        {
            app.Run("BBSetCurrentCalc", set, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Reads the flag through a macro, not through the Application object directly. The value
        /// is unboxed to bool.
        /// </summary>
        public static bool GetEnableEvents(_Excel.Application app)
        {
            return (bool)app.Run("BBGetEnableEvents", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetEnableEvents(_Excel.Application app, bool set)
        {
            app.Run("BBSetEnableEvents", set, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The comparison with the current mode happens inside the macro. This wrapper does not
        /// call GetCurrentCalc first.
        /// </summary>
        public static void SetCurrentCalcIfDifferent(_Excel.Application app, _Excel.XlCalculation set)
        {
            app.Run("BBSetCurrentCalcIfDifferent", set, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Finds the first instance of a particular string in a range.
        /// </summary>
        /// <param name="excelRange">The Excel Range in which to search for the string.</param>
        /// <param name="value">The string to search for. This string may contain wildcard characters.</param>
        public static object[] Find(_Excel.Application app, ExcelAddress excelRange, string value)
        {
            // Sends the range's string form from ExcelAddress.ToString(). The `as` conversion
            // gives null for any return that is not an object array, so callers must handle null.
            return app.Run("BBFind", excelRange.ToString(), value, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na) as object[];
        }

        /// <summary>
        ///  Finds a particular string in a specific column or row and returns the 
        ///  range in which that string is located
        /// </summary>
        /// <param name="excelRange">This may be a one-dimensional excel range, or an entire worksheet.</param>
        /// <param name="value">The value to search for</param>
        public static string GetRehydrationRegion(_Excel.Application app, ExcelAddress excelRange, string value)
        {
            // The `as String` conversion returns null instead of throwing when the macro returns
            // something other than a string.
            return app.Run("BBGetRehydrationRegion", excelRange.ToString(), value, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na) as String;
        }

        public static string GetCurrentRegion(_Excel.Application app, string excelAddress)
        {
            // Runs GetCurrentRegionAddress. As in GetRehydrationRegion, a non-string result
            // becomes null.
            return app.Run("GetCurrentRegionAddress", excelAddress, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na) as string;
        }
        
        public static void BBRefreshTalrotroDataRange(_Excel.Application app, string bookName, string sheetName)
        {
            // Unlike most wrappers here, the public name keeps the same BB prefix as the macro it
            // runs.
            app.Run("BBRefreshTalrotroDataRange", bookName, sheetName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetDefualtCursor(_Excel.Application app)
        {
            // This is the only method that tolerates a null application: it returns without
            // running anything. Every other method dereferences app and throws
            // NullReferenceException.
            if (null == app) return;
            // The macro name is spelled the same way as the method name.
            app.Run("SetDefualtCursor", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void ClearWorksheetContent(_Excel.Application app, string bookName, string sheetName)
        {
            // Takes the workbook and sheet names as two separate arguments, not as one combined
            // address.
            app.Run("ClearWorksheetContent", bookName, sheetName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static object CurrentSelection(_Excel.Application app)
        {
            // Returns the macro's raw result without conversion, so its type is whatever the macro
            // hands back.
            return app.Run("BBCurrentSelection", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static object CurrentSheetAddress(_Excel.Application app)
        {
            // Runs BBCurrentSheet and, like CurrentSelection, returns the result unconverted.
            return app.Run("BBCurrentSheet", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static object[] SheetsAddress(_Excel.Application app, bool allBooks)
        {
            // The allBooks flag is passed through to BBSheets. A result that is not an object
            // array becomes null.
            return app.Run("BBSheets", allBooks, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na) as object[];
        }

        public static void AddNewSheet(_Excel.Application app, string name, bool createNewBook)
        {
            // The createNewBook flag travels as the second positional argument after the sheet
            // name.
            app.Run("BBVbeAddNewSheet", name, createNewBook, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static object Evaluate(_Excel.Application app, string workbook, string worksheet, string address)
        {
            // Sends workbook, sheet and address as three separate strings. The evaluated result
            // comes back as a raw object.
            return app.Run("BBEvaluate", workbook, worksheet, address, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static bool BBCheckForReservedNameRange(_Excel.Application app, string workbook)
        {
            return (bool)app.Run("BBCheckForReservedNameRange", workbook, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetFormula(_Excel.Application app, string address, string formula, bool clearFormulaArray)
        {
            // This overload sends the formula text, the clearFormulaArray flag and a constant
            // false as the fourth argument. Its return is not checked, whereas the array overload
            // below checks it.
            app.Run("SetTalrotroFormula", address, formula, clearFormulaArray, false, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetFormulaInActiveCell(_Excel.Application app, string formula)
        {
            app.Run("SetFormulaInActiveCell", formula, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static object GetFormula(_Excel.Application app, string address)
        {
            // Returns the raw result, so the caller decides what type the formula arrives as.
            return app.Run("GetFormula", address, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void ClearRangeContent(_Excel.Application app, string address, int Cols, int Rows)
        {
            // Columns are sent before rows, in the same order as CheckOutOfRange. Swapping the two
            // would silently size the range wrongly.
            app.Run("ClearRangeContent", address, Cols, Rows, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetFormulaIfArray(_Excel.Application app, string address, string formula)
        {
            // Runs SetTalrotroFormulaIfArray. Whether it acts on an array formula is decided
            // inside the macro.
            app.Run("SetTalrotroFormulaIfArray", address, formula, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetFormulaOrArray(_Excel.Application app, string address, string formula)
        {
            app.Run("SetFormulaOrArray", address, formula, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Runs the same macro as the string overload. Here the second argument is a
        /// two-dimensional object array, sent to COM as a SAFEARRAY.
        /// </summary>
        public static void SetFormula(_Excel.Application app, string address, object[,] values)
        {
            // The third and fourth arguments are both false, so clearFormulaArray is always off in
            // this overload. The status is checked, so a nonzero code throws.
            Check(app.Run("SetTalrotroFormula", address, values, false, false, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na));
        }

        public static void SetFont(_Excel.Application app, string address, object[,] values)
        {
            // The values are a two-dimensional object array, as in the SetFormula overload above.
            // The macro's status goes through Check.
            Check(app.Run("SetFont", address, values, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na));
        }

        public static void SetCellRangeProtection(_Excel.Application app, string range, bool protect)
        {
            // Runs BBCellRangeProtection with the range and the flag. The sheet and workbook
            // variants below follow the same pattern.
            app.Run("BBCellRangeProtection", range, protect, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetCellSheetProtection(_Excel.Application app, string sheet, bool protect)
        {
            app.Run("BBCellSheetProtection", sheet, protect, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetCellWorkbookSheetProtection(_Excel.Application app, string workbook, string sheet, bool protect)
        {
            app.Run("BBCellWorkbookSheetProtection", workbook, sheet, protect, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static object NameCurrentSheetRange(_Excel.Application app, string name)
        {
            // Runs BBSetCurrentSheetRangeName and returns its result without conversion.
            return app.Run("BBSetCurrentSheetRangeName", name, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void AutoFitUsedRange(_Excel.Application app)
        {
            // This overload acts on a sheet the macro picks itself. The next overload names the
            // book and sheet explicitly and runs a different macro.
            app.Run("BBVbeAutoFitUsedRange", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }
        
        public static void AutoFitUsedRange(_Excel.Application app, string bookName, string sheetName)
        {
            app.Run("BBVbeAutoFitUsedRangeBookSheet", bookName, sheetName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void AutoFitRange(_Excel.Application app, string address)
        {
            // Runs BBVbeAutoFitRange for a single address, not for a whole used range.
            app.Run("BBVbeAutoFitRange", address, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void MsgBox(_Excel.Application app, string message)
        {
            // Shows the message through a macro, not through a .NET dialog. Nothing is returned.
            app.Run("BBMsgBox", message, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static bool GetSTRecognize(_Excel.Application app)
        {
            // Unboxes the return to bool. SetSTRecognize writes the same setting.
            return (bool)app.Run("BBGetSTRecognize", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetSTRecognize(_Excel.Application app, bool enable)
        {
            app.Run("BBSetSTRecognize", enable, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static string LocalizeFormula(_Excel.Application app, string formula)
        {
            // Casts the result directly to string. A non-string return throws, but a null return
            // gives null.
            return (string)app.Run("LocalizeFormula", formula, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void SetCustomProperty(_Excel.Application app, string propertyName, string propertyValue)
        {
            // SetCustomProperty, DeleteCustomProperty and GetCustomPropertyValue each address a
            // property by the same name string.
            app.Run("SetCustomProperty", propertyName, propertyValue, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void DeleteCustomProperty(_Excel.Application app, string propertyName)
        {
            app.Run("DeleteCustomProperty", propertyName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// Uses a direct string cast, so a missing property comes back as whatever the macro
        /// returns for it; a non-string return throws.
        /// </summary>
        public static string GetCustomPropertyValue(_Excel.Application app, string propertyName)
        {
            return (string)app.Run("GetCustomPropertyValue", propertyName, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void StatusBar(_Excel.Application app, string message, bool firstTime)
        {
            // The firstTime flag is passed through to BBStatusBar. ResetStatusBar is a separate
            // macro call with no arguments.
            app.Run("BBStatusBar", message, firstTime, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void ResetStatusBar(_Excel.Application app)
        {
            app.Run("BBResetStatusBar", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static bool CheckOutOfRange(_Excel.Application app, string address, int columns, int rows)
        {
            // Runs BBVbeCheckOutOfBounds. This macro can return either a Boolean answer or a
            // status code, and the lines below tell the two apart.
            var result = app.Run("BBVbeCheckOutOfBounds", address, columns, rows, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
            // The `as bool?` conversion has a value only when the macro returned a boxed Boolean.
            // A number, a string or null leaves it empty.
            bool? inRange = result as bool?;
            if (!inRange.HasValue)
            {
                // A non-Boolean result is treated as a status. For example, a return of 1004
                // throws VbeException(1004).
                Check(result);
                // This is reached only when Check passed, for example on a return of 0 or null. In
                // that case the method reports true.
                return true;
            }
            // When the macro returned a Boolean, that value is returned unchanged.
            return inRange.Value;
        }

        public static void OpenWorkbook(_Excel.Application app, string path)
        {
            app.Run("BBOpenWorkbook", path, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void DDEExecute(_Excel.Application app, string ddeApp, string topic, string command)
        {
            // Sends the application, topic and command strings in that order to BBDDEExecute.
            // Nothing comes back.
            app.Run("BBDDEExecute", ddeApp, topic, command, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static string GetIPAddress(_Excel.Application app)
        {
            return (string)app.Run("BBGetIPAddress", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static bool Date1904(_Excel.Application app)
        {
            // Unboxes the macro's answer to bool. A non-Boolean return throws.
            return (bool)app.Run("BBDate1904", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static bool IsHidden(_Excel.Application app, string excelAddress)
        {
            // Unboxes to bool. The address is sent as plain text and is not validated here.
            return (bool)app.Run("BBIsHidden", excelAddress, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static string FullName(_Excel.Application app)
        {
            return (string)app.Run("BBFullName", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static string Path(_Excel.Application app)
        {
            return (string)app.Run("BBPath", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        /// <summary>
        /// The format is passed as an object, so it is sent to COM as whatever type the caller
        /// supplies. The return is unboxed to bool.
        /// </summary>
        public static bool OpenWorkbookFormat(_Excel.Application app, string path, object format)
        {
            return (bool)app.Run("BBOpenWorkbookFormat", path, format, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static int GetColumnCount(_Excel.Application app, string address)
        {
            // Unboxes to int, so the macro must return a 32-bit integer. A Double count throws
            // InvalidCastException.
            return (int)app.Run("BBGetColumnCount", address, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }
        
        public static void RePublishPage(_Excel.Application app)
        {
            // Runs the macro RefreshCurrentSelection, whose name differs from the method name.
            app.Run("RefreshCurrentSelection", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static void ToggleSmartTrace(_Excel.Application app)
        {
            app.Run("ToggleSmartTrace", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        public static string GetActiveCellAddress(_Excel.Application app)
        {
            // A non-string return becomes null instead of throwing.
            return app.Run("GetActiveCellAddress", na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na) as string;
        }

        public static object ConvertToDate(_Excel.Application app, double num)
        {
            // Sends the number as a Double and returns the macro's result as an unconverted
            // object.
            return app.Run("BBConvertToDate", num, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na, na);
        }

        private static void Check(object result)
        {
            // Convert.ToInt32 turns null into 0, so an empty macro return counts as success. A
            // Boolean true becomes 1 and throws VbeException(1). A Double is rounded to the
            // nearest integer, so 0.4 passes, and a non-numeric string throws FormatException.
            int r = Convert.ToInt32(result);
            // Zero is the only success value. Any other code, negative or positive, becomes the
            // exception's error code.
            if (r != 0)
                throw new VbeException(r);
        }
    }
}
