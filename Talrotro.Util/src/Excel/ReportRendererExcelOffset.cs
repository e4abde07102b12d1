/*
 * Decorates another renderer so that, after the layout is written, the child rows of each group
 * are indented by the depth of that group in the row grouping. Depth is found by walking parent
 * links up from the first child. Each indent is a single Excel helper call retried through
 * CommandVBA. Format and sheet calls are forwarded, except OnSuggestedFormats, which throws.
 */
using Talrotro.Util.Collections;
using Talrotro.Util.Report;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelOffset : IReportRenderer
    {
        private readonly IReportRenderer underlying;
        private readonly Application excelApp;
        private readonly int retryLimit;
        private readonly int retryInterval;
        private readonly IRowGrouping rowGrouping;
        private readonly Offset rowOffsetTopLeft;

        public ReportRendererExcelOffset(IReportRenderer underlying, Application excelApp, 
            int retryLimit, int retryInterval, 
            IRowGrouping rowGrouping, Offset rowOffsetTopLeft)
        {
            this.underlying = underlying;
            this.excelApp = excelApp;
            this.retryLimit = retryLimit;
            this.retryInterval = retryInterval;
            this.rowGrouping = rowGrouping;
            this.rowOffsetTopLeft = rowOffsetTopLeft;
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            underlying.OnSuggestedFormat(address, format);
        }

        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new System.NotSupportedException("The method or operation is not implemented.");
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            underlying.OnReportLayout(address, reportLayout);

            IEnumerator<int> it = rowGrouping.GetEnumerator();
            while (it.MoveNext())
            {
                int[] childRange = rowGrouping.ChildRange(it.Current);
                if (childRange.Length > 1)
                {
                    int indentLevel = 0;
                    // Counts ancestors of the first child until Parent returns null. A child whose
                    // parent has no parent gets level 1; a row with no parent gets 0 and is not
                    // indented.
                    for (int? parent = rowGrouping.Parent(childRange[1]); parent != null; parent = rowGrouping.Parent(parent.Value))
                    {
                        indentLevel += 1;
                    }

                    if (indentLevel > 0)
                    {
                        // With rowOffsetTopLeft.row 1 and child range {2, 3, 4, 5}, the start is 1
                        // + 3 - 1 = 3 rows below address in the same column. The Resize count is 5
                        // - 3 + 1 = 3, the number of child rows.
                        ExcelAddress indentAddress = address.OffsetBy(0, rowOffsetTopLeft.row + childRange[1] - 1);
                        indentAddress = indentAddress.Resize(childRange[childRange.Length - 1] - childRange[1] + 1, 1);

                        new CommandVBA(() => ExcelUtilVba.SetTalrotroIndent(excelApp, indentAddress.ToString(), indentLevel))
                            .ExecuteCommandRepeat(retryLimit, retryInterval);
                    }
                }
            }
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            underlying.GotoNewSheet(name, createNewBook);
        }

        public void NameCurrentSheetRange(string name)
        {
            underlying.NameCurrentSheetRange(name);
        }
    }
}
