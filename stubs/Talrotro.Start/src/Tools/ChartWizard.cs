// Starts Talrotro.OfficeTools.ChartWizard's chart wizard (the WinForms wizard that ChartWizardMainWindow wraps) in the SmartClient window,
// with an in-memory Office application registered in the running object table as the host it works in.
//   office=Excel|Word|PowerPoint (default Excel)   mode=ImportChart|CreateChart|EditChart|DragDropChart
//   cell=Sheet1!B2 (Excel)   bookmarks="id;title;value|..." (Word)   other key=value pairs (ChartNumber, ChartType,
//   ChartUUID, SecurityOverride, HideFooterText, HideFooterDate, AutoLinkSecurity, ThemeOverride...) pass on as given.
// When the wizard closes, the macros that reached the Office application are printed.
// BulkChartSharing opens the bulk chart sharing dialog over the same chart store and prints how it ended.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.UIProcess;
using Microsoft.Office.Interop;
using Talrotro.OfficeTools.ChartWizard;
using Talrotro.Util;
using Talrotro.Util.ServiceAdapters;

namespace Talrotro.Start
{
    public static class ChartWizardTool
    {
        public static Form Start(IDictionary<string, string> args)
        {
            string office = Take(args, "office") ?? "Excel";
            string moniker = "!" + office + ".Application:" + Guid.NewGuid().ToString("N");
            Func<string> printCalls;
            object app = OfficeApplication(office, Take(args, "bookmarks"), out printCalls);
            RunningTableUtil.AddObject(moniker, app);

            Dictionary<string, string> parameters = new Dictionary<string, string>(args);
            parameters[UserInterfaceHostMessages.ReservedKeyOfficeApplicationROTMoniker] = moniker;
            parameters[UserInterfaceHostMessages.ReservedKeyOfficeApplicationName] = office;
            parameters[UserInterfaceHostMessages.ReservedKeyOfficeApplicationVersion] = "16.0";
            string mode = Take(parameters, "mode");
            if (mode != null)
                parameters[UserInterfaceHostMessages.ReservedKeyURLPath] = mode;
            string cell = Take(parameters, "cell");
            if (office == "Excel")
                parameters[UserInterfaceHostMessages.ReservedKeyExcelAddress] = cell ?? "Sheet1!B2";

            Form window = SmartClientWindow.Open("Chart Library", parameters, cookie => Content(cookie));
            window.FormClosed += delegate { Console.WriteLine(printCalls()); };
            return window;
        }

        /// <summary>The bulk chart sharing dialog, as the Excel-side host opens it (a modal tool); prints its result.</summary>
        public static Form StartSharing(IDictionary<string, string> args)
        {
            using (BulkChartSharingControl dialog = new BulkChartSharingControl())
            {
                dialog.ShowTool();
                Console.WriteLine("Bulk chart sharing: " + dialog.DialogResult);
            }
            return null;
        }

        /// <summary>What ChartWizardMainWindow does, without its WPF frame: metering, the launcher, its container.</summary>
        public static Control Content(object cookie)
        {
            ApiV3DataAdaptor.Metering.ToolMetering.SendBevoEvent("chart-library", Guid.NewGuid(), true, "OPEN", "");
            ChartWizardLauncher launcher = new ChartWizardLauncher(cookie);
            Navigator navigator = (Navigator)launcher.Navigator;
            return navigator.ViewManager.GetContainer(navigator.CurrentState.TaskId);
        }

        /// <summary>An Office application of the kind with one open, never saved document.</summary>
        public static object OfficeApplication(string office, string bookmarks, out Func<string> printCalls)
        {
            switch (office)
            {
                case "Word":
                    var word = new Microsoft.Office.Interop.Word.ApplicationClass();
                    word.Documents.Add();
                    if (bookmarks != null)
                        DocumentState.Of(word.ActiveDocument).Bookmarks.AddRange(bookmarks.Split('|'));
                    printCalls = () => "Word macros: " + string.Join("; ", word.Calls);
                    return word;
                case "PowerPoint":
                    var ppt = new Microsoft.Office.Interop.PowerPoint.ApplicationClass();
                    ppt.Presentations.Add();
                    printCalls = () => "PowerPoint macros: " + string.Join("; ", ppt.Calls);
                    return ppt;
                default:
                    var excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    excel.Workbooks.Add();
                    printCalls = () => "Excel macros: " + string.Join("; ", excel.Calls);
                    return excel;
            }
        }

        static string Take(IDictionary<string, string> args, string key)
        {
            string value;
            if (!args.TryGetValue(key, out value))
                return null;
            args.Remove(key);
            return value;
        }
    }
}
