// Stands in for Office's interop assembly (Microsoft.Office.Interop.Excel): Excel is a host these machines lack.
// Only the members that the project's code calls, in the shapes it calls them.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlFindLookIn { xlFormulas = -4123 }
    public enum XlLookAt { xlPart = 2 }
    public enum XlSearchDirection { xlNext = 1 }
    public enum XlReferenceStyle { xlA1 = 1 }

    public interface Application
    {
        /// <summary>Runs a VBA macro of the loaded add-in by name, with up to 30 arguments.</summary>
        object Run(object Macro, [Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4, [Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9, [Optional] object Arg10, [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15, [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20, [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24, [Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29, [Optional] object Arg30);
        Workbooks Workbooks { get; }
        Sheets Worksheets { get; }
        Workbook ActiveWorkbook { get; }
        AddIns AddIns { get; }
        int Hwnd { get; }
        bool Visible { get; set; }
        bool Interactive { get; set; }
        bool DisplayAlerts { get; set; }
        bool ScreenUpdating { get; set; }
        void Quit();
        Range get_Range(object Cell1, [Optional] object Cell2);
        /// <summary>The indexed property Range[Cell1, Cell2].</summary>
        RangeIndexer Range { get; }
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
    }

    public class RangeIndexer
    {
        private readonly Application app;
        internal RangeIndexer(Application app) { this.app = app; }
        public Range this[object Cell1, object Cell2 = null] => app.get_Range(Cell1, Cell2);
    }

    public interface Window
    {
        Application Application { get; }
    }

    /// <summary>
    /// Name and FullName can be set here, whereas in Excel they are read-only and come from the
    /// add-in's file.
    /// </summary>
    public class AddIn
    {
        public string Name { get; set; }
        public string FullName { get; set; }
        public bool Installed { get; set; }
    }

    /// <summary>
    /// This is a zero-based list, whereas Excel's AddIns collection is indexed from 1 or by an
    /// add-in's title, and its Add takes a file name rather than an AddIn.
    /// </summary>
    public class AddIns : List<AddIn> { }

    /// <summary>One recorded Application.Run call: the macro's name and its arguments (trailing omitted ones dropped).</summary>
    public class MacroCall
    {
        public string Macro { get; }
        public object[] Args { get; }

        public MacroCall(string macro, object[] args) { Macro = macro; Args = args; }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var a in Args)
                parts.Add(a is System.Array x && x.Rank == 2 ? "[" + x.GetLength(0) + "x" + x.GetLength(1) + "]"
                        : a is System.Array v ? "[" + string.Join(",", (object[])v) + "]" : System.Convert.ToString(a));
            return Macro + "(" + string.Join(",", parts) + ")";
        }
    }
}
