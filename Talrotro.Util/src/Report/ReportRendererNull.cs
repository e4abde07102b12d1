/*
 * A sink renderer: OnSuggestedFormat, OnReportLayout, GotoNewSheet and NameCurrentSheetRange
 * return without doing anything, so a report can run with its output thrown away.
 */
using System;

using Microsoft.Office.Interop.Excel;

using _Excel = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using Talrotro.Util.Excel;

namespace Talrotro.Util.Report {
    /// <summary>
    /// Null renderer.. throws away everything
    /// </summary>
    public class ReportRendererNull : IReportRenderer
    {
        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)   {}        
        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new NotImplementedException();
        }
        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)   {}
        public void GotoNewSheet(string name, bool createNewBook)                           {}
        public void NameCurrentSheetRange(string name)                                      {}
    }
}
