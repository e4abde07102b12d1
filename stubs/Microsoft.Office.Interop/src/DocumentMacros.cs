// Stands in for the product's Office add-in macros that Talrotro.OfficeTools.ChartWizard (the chart wizard) runs in Excel, Word and
// PowerPoint: charts inserted or updated, custom properties, the document's unique id, its path, opening files,
// Talrotro bookmarks (Word), sheet and range protection (Excel). Each document keeps this state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Interop
{
    /// <summary>What the add-in keeps for one workbook, document or presentation.</summary>
    public class DocumentState
    {
        private static readonly ConditionalWeakTable<object, DocumentState> States = new ConditionalWeakTable<object, DocumentState>();

        public static DocumentState Of(object document) { return States.GetOrCreateValue(document); }

        public readonly Dictionary<string, string> CustomProperties = new Dictionary<string, string>();
        /// <summary>Each chart macro run on the document (create or update), with its arguments.</summary>
        public readonly List<MacroCall> Charts = new List<MacroCall>();
        public readonly HashSet<string> Protected = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Hidden = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Messages = new List<string>();
        /// <summary>The document's Talrotro bookmarks: "id;title;value" records.</summary>
        public readonly List<string> Bookmarks = new List<string>();
        /// <summary>The folder the file was opened from; "" while never saved.</summary>
        public string Path = "";
        public string UniqueId = Guid.NewGuid().ToString("N");

        /// <summary>The macros every host shares; null for one it does not know.</summary>
        internal object CarryOut(string name, string macro, object[] a)
        {
            string S(int i) => i < a.Length && !(a[i] is Missing) ? Convert.ToString(a[i]) : null;
            bool B(int i) => i < a.Length && a[i] is bool b ? b : Convert.ToBoolean(S(i) ?? "false");
            switch (macro)
            {
                case "CreateXLChart":
                case "CreateExcelChart":
                case "CreateWordChart":
                case "UpdateSelectedWordChart":
                case "CreatePPTChart":
                case "UpdateSelectedPPTChart":
                    Charts.Add(new MacroCall(macro, a));
                    return true;
                case "TestForDuplicateChartName":
                    return Charts.Any(c => c.Macro == "CreateXLChart" && c.Args.Length > 2 && Equals(c.Args[2], S(0)));
                case "GetUniqueId":
                    return UniqueId;
                case "BBPath":
                    return Path;
                case "BBFullName":
                    return Path == "" ? name : System.IO.Path.Combine(Path, name);
                case "SetCustomProperty":
                    CustomProperties[S(0)] = S(1);
                    return true;
                case "GetCustomPropertyValue":
                    return CustomProperties.TryGetValue(S(0), out string value) ? value : "";
                case "DeleteCustomProperty":
                    return CustomProperties.Remove(S(0));
                case "GetTalrotroBookmarks":
                    return string.Join("|", Bookmarks);
                case "BBCellRangeProtection":
                case "BBCellSheetProtection":
                case "SetTalrotroProtectSheet":
                    if (B(1)) Protected.Add(S(0)); else Protected.Remove(S(0));
                    return true;
                case "SetTalrotroHideSheet":
                    if (B(1)) Hidden.Add(S(0)); else Hidden.Remove(S(0));
                    return true;
                case "BBMsgBox":
                    Messages.Add(S(0));
                    return 1;
                default:
                    return null;
            }
        }
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    public partial class ApplicationClass
    {
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        private object CarryOutDocumentMacro(string macro, object[] a)
        {
            switch (macro)
            {
                case "SetFormulaOrArray":
                    CellAt(Convert.ToString(a[0])).Formula = Convert.ToString(a[1]);
                    return 0;
                case "BBOpenWorkbook":
                    string path = Convert.ToString(a[0]);
                    Workbook book = Workbooks.Open(path);
                    DocumentState.Of(book).Path = System.IO.Path.GetDirectoryName(path);
                    WorkbookOpen?.Invoke(book);
                    return true;
            }
            Workbook active = ActiveWorkbook;
            return active == null ? 0 : DocumentState.Of(active).CarryOut(active.Name, macro, a) ?? 0;
        }
    }
}

namespace Microsoft.Office.Interop.Word
{
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);

    public partial class ApplicationClass
    {
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;

        public ApplicationClass()
        {
            Documents.Opened += document => DocumentOpen?.Invoke(document);
        }

        private object CarryOutDocumentMacro(string macro, object[] a)
        {
            if (macro == "BBOpenPresentation")
            {
                Documents.Open(a[0]);
                return true;
            }
            Document active = ActiveDocument;
            if (active == null)
                return 0;
            DocumentState state = DocumentState.Of(active);
            state.Path = active.Path;
            return state.CarryOut(active.Name, macro, a) ?? 0;
        }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);

    public partial class ApplicationClass
    {
        public event EApplication_PresentationOpenEventHandler PresentationOpen;

        private object CarryOutDocumentMacro(string macro, object[] a)
        {
            if (macro == "BBOpenPresentation")
            {
                string path = Convert.ToString(a[0]);
                // PowerPoint raises PresentationOpen when a file is opened and NewPresentation
                // when one is added, but here PresentationOpen is raised for a presentation made
                // with Presentations.Add, which is not given the path, so nothing is read from
                // that file.
                Presentation opened = Presentations.Add();
                DocumentState.Of(opened).Path = System.IO.Path.GetDirectoryName(path);
                PresentationOpen?.Invoke(opened);
                return true;
            }
            Presentation active = ActivePresentation;
            return active == null ? 0 : DocumentState.Of(active).CarryOut(active.Name, macro, a) ?? 0;
        }
    }
}
