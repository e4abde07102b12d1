// Stands in for Office's interop assembly (Microsoft.Office.Interop.Excel): Excel is a host these machines lack.
// ApplicationClass is an in-memory Excel: books, sheets and cells; Run records every call in Calls and carries out
// the add-in macros whose results the project's code reads back (any other macro returns 0, the add-in's "OK").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public partial class ApplicationClass : Application
    {
        internal const int DISP_E_BADINDEX = unchecked((int)0x8002000B);
        internal const int APP_DEFINED_ERROR = unchecked((int)0x800A03EC);
        private static int lastHwnd;

        private static readonly Regex A1 = new Regex(
            @"^(?:'?(?:\[(?<book>[^\]]+)\])?(?<sheet>[^!']+)'?!)?\$?(?<c1>[A-Z]{1,3})?\$?(?<r1>[0-9]+)?(?::\$?(?<c2>[A-Z]{1,3})?\$?(?<r2>[0-9]+)?)?$",
            RegexOptions.IgnoreCase);

        /// <summary>Every Run call, in order.</summary>
        public readonly List<MacroCall> Calls = new List<MacroCall>();

        internal XlCalculation Calculation = XlCalculation.xlCalculationAutomatic;
        internal bool EnableEvents = true;
        internal Regex LastFind;

        public ApplicationClass()
        {
            Workbooks = new Workbooks(this);
            // Hwnd here is a counter shared by every instance in the process, 1 for the first and
            // 2 for the next, and not a window handle as Excel's Hwnd is.
            Hwnd = System.Threading.Interlocked.Increment(ref lastHwnd);
        }

        public Workbooks Workbooks { get; }
        public Sheets Worksheets => ActiveWorkbook?.Sheets;
        public Workbook ActiveWorkbook => Workbooks.Active;
        public AddIns AddIns { get; } = new AddIns();
        public int Hwnd { get; }
        public bool Visible { get; set; }
        public bool Interactive { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public RangeIndexer Range => new RangeIndexer(this);

        public void Quit()
        {
            Workbooks.List.Clear();
            // Quit drops every workbook at once, changed or not, whatever DisplayAlerts says,
            // whereas Excel with alerts on first asks whether to save changed workbooks.
            Workbooks.Active = null;
        }

        public Range get_Range(object Cell1, [Optional] object Cell2) => Resolve(Cell1, Cell2, null);

        /// <summary>The cell at the top-left of an address, created empty on first use.</summary>
        public Cell CellAt(string address)
        {
            var range = Resolve(address, null, null);
            return range.Sheet.Cell(range.Row, range.Col);
        }

        public object Run(object Macro, [Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10, [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15, [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20, [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30)
        {
            return RunMacro(Macro, new[] { Arg1, Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30 });
        }

        private object RunMacro(object macro, object[] args)
        {
            int n = args.Length;
            while (n > 0 && args[n - 1] is Missing) n--;
            Array.Resize(ref args, n);
            lock (Calls)
            {
                var call = new MacroCall(Convert.ToString(macro), args);
                Calls.Add(call);
                return CarryOut(call.Macro, args);
            }
        }

        private object CarryOut(string macro, object[] a)
        {
            object A(int i) => i < a.Length && !(a[i] is Missing) ? a[i] : null;
            string S(int i) => A(i) as string;
            Range R(int i) => Resolve(S(i), null, null);
            switch (macro)
            {
                case "SetTalrotroFormula":
                    if (A(2) is bool clearArray && clearArray) R(0).FormulaArray = null;
                    R(0).Write(A(1));
                    return 0;
                case "SetTalrotroFormulaOneByOne":
                    R(0).Write(A(1));
                    return 0;
                case "TrySetNumberFormat":
                    R(0).NumberFormat = S(1);
                    return 0;
                case "TrySetNumberFormats":
                    var addresses = (string[])A(0);
                    var formats = (string[])A(1);
                    for (int i = 0; i < Math.Min(addresses.Length, formats.Length); i++)
                        Resolve(addresses[i], null, null).NumberFormat = formats[i];
                    return 0;
                case "BBVbeCheckOutOfBounds":
                    var at = R(0);
                    return at.Col + Convert.ToInt32(A(1)) > Worksheet.Columns || at.Row + Convert.ToInt32(A(2)) > Worksheet.Rows;
                case "BBVbeAddNewSheet":
                    if (A(1) is bool newBook && newBook || ActiveWorkbook == null) Workbooks.Add().Sheets.List[0].Name = S(0);
                    else ActiveWorkbook.Sheets.Add(S(0));
                    return 0;
                case "BBSetCurrentSheetRangeName":
                    var sheet = ActiveSheet;
                    sheet.Parent.Names[S(0)] = Qualify(sheet.Name) + UsedRange(sheet).get_AddressLocal();
                    return 0;
                case "SetFont":
                    var fonts = A(1) as Array;
                    var first = R(0);
                    for (int r = 0; r < fonts.GetLength(0); r++)
                        for (int c = 0; c < fonts.GetLength(1); c++)
                            first.Sheet.Cell(first.Row + r, first.Col + c).Font = fonts.GetValue(fonts.GetLowerBound(0) + r, fonts.GetLowerBound(1) + c);
                    return 0;
                case "SetTalrotroComment":
                    foreach (var cell in R(0).CellsToWrite()) cell.Comment = S(1);
                    return 0;
                case "SetTalrotroHyperlink":
                    foreach (var cell in R(0).CellsToWrite()) cell.Hyperlink = S(1);
                    return 0;
                case "SetTalrotroButton":
                    foreach (var cell in R(0).CellsToWrite()) cell.Button = new[] { S(1), S(2) };
                    return 0;
                case "SetTalrotroIndent":
                    foreach (var cell in R(0).CellsToWrite()) cell.Indent = Convert.ToInt32(A(1));
                    return 0;
                case "SetTalrotroGroup":
                    var rows = R(0);
                    for (int r = rows.Row; r <= rows.Row2; r++)
                        rows.Sheet.RowOutlineLevels[r] = (rows.Sheet.RowOutlineLevels.TryGetValue(r, out var level) ? level : 0) + 1;
                    return 0;
                case "BBEvaluate":
                    var book = string.IsNullOrEmpty(S(0)) ? ActiveWorkbook : Workbooks[S(0)];
                    var evaluated = book.Sheets.Find(S(1)) ?? throw new COMException("Invalid index.", DISP_E_BADINDEX);
                    return Resolve(S(2), null, evaluated).Value2;
                case "GetCurrentRegionAddress":
                    return CurrentRegion(R(0)).get_AddressLocal();
                case "BBGetRehydrationRegion":
                case "BBGetRehydrationRegionBDHBDS":
                    var from = R(0);
                    return (from.Sheet.Peek(from.Row, from.Col)?.Array ?? CurrentRegion(from)).get_AddressLocal();
                case "BBFind":
                    return Find(R(0), S(1));
                case "GetValues":
                    return R(0).Value2;
                case "GetFormulas":
                    return R(0).Formula;
                case "BBGetCurrentCalc":
                    return (int)Calculation;
                case "BBSetCurrentCalc":
                case "BBSetCurrentCalcIfDifferent":
                    Calculation = (XlCalculation)Convert.ToInt32(A(0));
                    return 0;
                case "BBGetEnableEvents":
                    return EnableEvents;
                case "BBSetEnableEvents":
                    EnableEvents = (bool)A(0);
                    return 0;
                case "BBGetActiveWorkbook":
                    return ActiveWorkbook?.Name;
                case "BBSetActiveWorkbook":
                    Workbooks[S(0)].Activate();
                    return 0;
                default:
                    // A macro name that no case here or in the document macros knows still comes
                    // back as 0, whereas Excel raises a COM error when it cannot find the macro to
                    // run.
                    return CarryOutDocumentMacro(macro, a);
            }
        }

        internal Worksheet ActiveSheet => ActiveWorkbook?.Sheets.Active ?? throw new COMException("No workbook is open.", APP_DEFINED_ERROR);

        /// <summary>An A1 address, optionally with [book]sheet!, whole rows ("$12:$15") or whole columns ("A:C"); a
        /// second cell or range widens it. Unqualified addresses are on the given sheet, else on the active one.</summary>
        internal Range Resolve(object cell1, object cell2, Worksheet context)
        {
            // Defined names are never looked up here, and a comma-separated union such as "A1,B2"
            // fails to parse and throws, though Excel's Range accepts both.
            var m = A1.Match(Convert.ToString(cell1 ?? "").Trim());
            if (!m.Success || !m.Groups["c1"].Success && !m.Groups["r1"].Success)
                throw new COMException("Exception from HRESULT: 0x800A03EC", APP_DEFINED_ERROR);
            var sheet = context ?? ActiveSheet;
            if (m.Groups["sheet"].Success)
            {
                var book = m.Groups["book"].Success ? Workbooks[m.Groups["book"].Value] : sheet.Parent;
                sheet = book.Sheets.Find(m.Groups["sheet"].Value) ?? throw new COMException("Invalid index.", DISP_E_BADINDEX);
            }
            bool wholeRows = !m.Groups["c1"].Success, wholeColumns = !m.Groups["r1"].Success;
            int col = wholeRows ? 0 : ColumnNumber(m.Groups["c1"].Value);
            int row = wholeColumns ? 0 : int.Parse(m.Groups["r1"].Value) - 1;
            int col2 = wholeRows ? Worksheet.Columns - 1 : m.Groups["c2"].Success ? ColumnNumber(m.Groups["c2"].Value) : col;
            int row2 = wholeColumns ? Worksheet.Rows - 1 : m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value) - 1 : row;
            var range = new Range(sheet, row, col, row2, col2);
            if (cell2 == null || cell2 is Missing) return range;
            var other = cell2 as Range ?? Resolve(cell2, null, sheet);
            return new Range(sheet, Math.Min(range.Row, other.Row), Math.Min(range.Col, other.Col), Math.Max(range.Row2, other.Row2), Math.Max(range.Col2, other.Col2));
        }

        /// <summary>The block of used cells around the range's top-left cell, bounded by empty rows and columns.</summary>
        private static Range CurrentRegion(Range start)
        {
            int r1 = start.Row, c1 = start.Col, r2 = r1, c2 = c1;
            for (bool grown = true; grown;)
            {
                grown = false;
                foreach (var key in start.Sheet.Cells.Where(kv => !kv.Value.IsEmpty).Select(kv => kv.Key))
                {
                    if (key.row < r1 - 1 || key.row > r2 + 1 || key.col < c1 - 1 || key.col > c2 + 1) continue;
                    if (key.row >= r1 && key.row <= r2 && key.col >= c1 && key.col <= c2) continue;
                    r1 = Math.Min(r1, key.row); r2 = Math.Max(r2, key.row);
                    c1 = Math.Min(c1, key.col); c2 = Math.Max(c2, key.col);
                    grown = true;
                }
            }
            return new Range(start.Sheet, r1, c1, r2, c2);
        }

        private static Range UsedRange(Worksheet sheet)
        {
            var used = sheet.Cells.Where(kv => !kv.Value.IsEmpty).Select(kv => kv.Key).ToList();
            return used.Count == 0 ? new Range(sheet, 0, 0, 0, 0)
                : new Range(sheet, used.Min(k => k.row), used.Min(k => k.col), used.Max(k => k.row), used.Max(k => k.col));
        }

        /// <summary>The formula cells of a range that contain the text (wildcards * and ?), by rows, each array once at its
        /// top-left cell, packed as "flag%%address%%formula%%array extent%%text"; the flag is F (no array), T (a
        /// one-cell array) or | (an array over several cells).</summary>
        private static object[] Find(Range range, string what)
        {
            var pattern = Pattern(what, false);
            var found = new List<object>();
            foreach (var kv in range.Sheet.Cells.Where(kv => range.Contains(kv.Key.row, kv.Key.col) && kv.Value.Formula != null && pattern.IsMatch(kv.Value.Formula))
                .OrderBy(kv => kv.Key.row).ThenBy(kv => kv.Key.col))
            {
                var cell = kv.Value;
                var array = cell.Array;
                if (array != null && (array.Row != kv.Key.row || array.Col != kv.Key.col)) continue;
                var at = new Range(range.Sheet, kv.Key.row, kv.Key.col, kv.Key.row, kv.Key.col);
                string flag = array == null ? "F" : array.Row == array.Row2 && array.Col == array.Col2 ? "T" : "|";
                found.Add(string.Join("%%", flag, Qualify(range.Sheet.Name) + at.get_AddressLocal(), cell.Formula,
                    array?.get_AddressLocal() ?? "", at.Text));
            }
            return found.ToArray();
        }

        internal static Regex Pattern(string what, bool whole)
        {
            string pattern = Regex.Escape(what ?? "").Replace(@"\*", ".*").Replace(@"\?", ".");
            return new Regex(whole ? "^" + pattern + "$" : pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>"Sheet1!" or, where the name needs it, "'My Sheet'!".</summary>
        internal static string Qualify(string sheetRef)
        {
            bool plain = sheetRef.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.' || ch == '[' || ch == ']');
            return plain ? sheetRef + "!" : "'" + sheetRef.Replace("'", "''") + "'!";
        }

        internal static string CellName(int row, int col, bool rowAbsolute, bool colAbsolute)
        {
            string letters = "";
            for (int n = col + 1; n > 0; n = (n - 1) / 26) letters = (char)('A' + (n - 1) % 26) + letters;
            return (colAbsolute ? "$" : "") + letters + (rowAbsolute ? "$" : "") + (row + 1);
        }

        private static int ColumnNumber(string letters)
        {
            int n = 0;
            foreach (char ch in letters.ToUpperInvariant()) n = n * 26 + (ch - 'A' + 1);
            return n - 1;
        }
    }
}
