using Microsoft.Office.Interop.Excel;

namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class ExcelComponent
    {
        /// <summary>Finds the Excel instance of the cookie once and listens for the workbooks it opens.</summary>
        private void RentExcelApp()
        {
            if (_excelApp != null)
                return;
            _excelApp = RentExcelApplication(_excelCookie);
            _excelApp.WorkbookOpen += _excelApp_WorkbookOpen;
        }
    }
}
