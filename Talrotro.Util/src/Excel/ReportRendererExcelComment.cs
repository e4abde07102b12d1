/*
 * Writes one cell comment for each value of every layout block, calling the Excel helper once per
 * cell through CommandVBA with the renderer's retry limit and interval. Every other renderer
 * operation throws NotSupportedException, so this renderer handles layout output only.
 */
using Talrotro.Util.Report;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelComment : IReportRenderer
    {
        private readonly Application excelApp;
        private readonly int retryLimit;
        private readonly int retryInterval;

        public ReportRendererExcelComment(Application excelApp, int retryLimit, int retryInterval)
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
                IReportData comments = reportLayout.Values(layoutIndex);

                Offset topLeft = reportLayout.TopLeft(layoutIndex);
                // No ExpandBy is used here because cells are addressed one at a time from the
                // block's top-left corner. Column 2, row 1 of a block lands two columns right of
                // that corner and one row below it.
                ExcelAddress commentsAddress = address.OffsetBy(topLeft.col, topLeft.row);

                for (int rowIndex = 0; rowIndex < comments.Rows; rowIndex++)
                {
                    for (int columnIndex = 0; columnIndex < comments.Columns; columnIndex++)
                    {
                        ExcelAddress currentAddress = commentsAddress.OffsetBy(columnIndex, rowIndex);
                        // The value is cast with as, so a non-string value reaches the helper as
                        // null. Each cell is its own retried call, so a 10 by 20 block makes 200
                        // calls into Excel.
                        new CommandVBA(() => ExcelUtilVba.SetTalrotroComment(excelApp, currentAddress.ToString(), comments[columnIndex, rowIndex] as string))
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
