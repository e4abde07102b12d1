/*
 * Writes a hyperlink into each cell of every layout block, making one Excel helper call per cell
 * and retrying it through CommandVBA. The remaining renderer operations throw
 * NotSupportedException, so this renderer handles layout output only.
 */
using Talrotro.Util.Report;
using Talrotro.Util.Threading;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelHyperlink : IReportRenderer
    {
        private readonly Application excelApp;
        private readonly int retryLimit;
        private readonly int retryInterval;

        public ReportRendererExcelHyperlink(Application excelApp, int retryLimit, int retryInterval)
        {
            this.excelApp = excelApp;
            this.retryLimit = retryLimit;
            this.retryInterval = retryInterval;
        }
        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            throw new System.NotSupportedException("The method or operation is not implemented.");
        }

        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new System.NotSupportedException("The method or operation is not implemented.");
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            for (int layoutIndex = 0; layoutIndex < reportLayout.Count; layoutIndex++)
            {
                IReportData links = reportLayout.Values(layoutIndex);

                Offset topLeft = reportLayout.TopLeft(layoutIndex);
                // This is the block's starting cell; each cell is then reached by a single-cell
                // offset rather than through one expanded range.
                ExcelAddress linksAddress = address.OffsetBy(topLeft.col, topLeft.row);

                for (int rowIndex = 0; rowIndex < links.Rows; rowIndex++)
                {
                    for (int columnIndex = 0; columnIndex < links.Columns; columnIndex++)
                    {
                        ExcelAddress currentAddress = linksAddress.OffsetBy(columnIndex, rowIndex);
                        // The value is cast with as, so a non-string cell value is passed to the
                        // helper as null rather than skipped. A block of 4 rows by 3 columns makes
                        // 12 separate retried calls.
                        new CommandVBA(() => ExcelUtilVba.SetTalrotroHyperlink(excelApp, currentAddress.ToString(), links[columnIndex, rowIndex] as string))
                            .ExecuteCommandRepeat(retryLimit, retryInterval);
                    }
                }
            }
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            throw new System.NotSupportedException("The method or operation is not implemented.");
        }

        public void NameCurrentSheetRange(string name)
        {
            throw new System.NotSupportedException("The method or operation is not implemented.");
        }
    }
}
