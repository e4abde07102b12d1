/*
 * Places a macro button in each cell of every layout block whose value is a string with at least
 * two '|'-separated parts. It calls the Excel helper once per qualifying cell, with retries
 * through CommandVBA. Format calls throw NotSupportedException, while sheet and naming calls throw
 * a plain Exception, so callers catching only NotSupportedException will not catch those two.
 */
using Talrotro.Util.Report;
using Talrotro.Util.Threading;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelMacroButton : IReportRenderer
    {
        private readonly Application excelApp;
        private readonly int retryLimit;
        private readonly int retryInterval;

        public ReportRendererExcelMacroButton(Application excelApp, int retryLimit, int retryInterval)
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
                IReportData buttons = reportLayout.Values(layoutIndex);

                Offset topLeft = reportLayout.TopLeft(layoutIndex);
                ExcelAddress buttonAddress = address.OffsetBy(topLeft.col, topLeft.row);

                for (int rowIndex = 0; rowIndex < buttons.Rows; rowIndex++)
                {
                    for (int columnIndex = 0; columnIndex < buttons.Columns; columnIndex++)
                    {
                        ExcelAddress currentAddress = buttonAddress.OffsetBy(columnIndex, rowIndex);
                        String buttonVal = buttons[columnIndex, rowIndex] as String;
                        // Null and non-string values make no button.
                        if (buttonVal != null)
                        {
                            String[] buttonParams = buttonVal.Split('|');
                            // Only the first two parts are passed. "a|b|c" sends "a" and "b" and
                            // drops "c", while "a" alone splits into one part and is skipped.
                            if (buttonParams.Length >= 2)
                            {
                                new CommandVBA(() => ExcelUtilVba.SetTalrotroButton(excelApp, currentAddress.ToString(), buttonParams[0], buttonParams[1]))
                                    .ExecuteCommandRepeat(retryLimit, retryInterval);
                            }
                        }
                    }
                }
            }
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public void NameCurrentSheetRange(string name)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
