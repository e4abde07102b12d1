using System.Collections.Generic;

namespace Talrotro.Util.Report
{
    /// <summary>
    /// Receives a report's layout and its suggested formats, and puts them somewhere (Excel, a table, a queue).
    /// </summary>
    public interface IReportRenderer
    {
        void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format);

        void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats);

        void OnReportLayout(ExcelAddress address, IReportLayout reportLayout);

        void GotoNewSheet(string name, bool createNewBook);

        void NameCurrentSheetRange(string name);
    }
}
