/*
 * Decorates another renderer so that Excel row outline groups are added after the underlying
 * renderer has written a layout, one for each entry of the row grouping that has children. The
 * group configuration call is made once per layout, before any group is set, and each Excel call
 * is retried through CommandVBA. Format and sheet calls are forwarded unchanged, except
 * OnSuggestedFormats, which throws.
 */
using Talrotro.Util.Collections;
using Talrotro.Util.Report;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelGrouping : IReportRenderer
    {
        private readonly IReportRenderer underlying;
        private readonly Application excelApp;
        private readonly int retryLimit;
        private readonly int retryInterval;
        private readonly IRowGrouping rowGrouping;
        private readonly Offset rowGroupingTopLeft;

        public ReportRendererExcelGrouping(IReportRenderer underlying, Application excelApp, int retryLimit, int retryInterval, 
            IRowGrouping rowGrouping, Offset rowGroupingTopLeft)
        {
            this.underlying = underlying;
            this.excelApp = excelApp;
            this.retryLimit = retryLimit;
            this.retryInterval = retryInterval;
            this.rowGrouping = rowGrouping;
            this.rowGroupingTopLeft = rowGroupingTopLeft;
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

            new CommandVBA(() => ExcelUtilVba.ConfigureTalrotroGroup(excelApp))
                .ExecuteCommandRepeat(retryLimit, retryInterval);

            IEnumerator<int> it = rowGrouping.GetEnumerator();
            while (it.MoveNext())
            {
                int[] childRange = rowGrouping.ChildRange(it.Current);
                // Element 0 of the child range is left out of the group. Only entries with at
                // least one further element are grouped.
                if (childRange.Length > 1)
                {
                    // Rows are absolute. With address row 5, top-left row 2 and child range {3, 4,
                    // 5, 6}, the group string is "$11:$13", because 5 + 2 + 4 = 11 and 5 + 2 + 6 =
                    // 13.
                    string addrStr = string.Format("${0}:${1}", address.RowNum + rowGroupingTopLeft.row + childRange[1], address.RowNum + rowGroupingTopLeft.row + childRange[childRange.Length - 1]);
                    new CommandVBA(() => ExcelUtilVba.SetTalrotroGroup(excelApp, addrStr))
                        .ExecuteCommandRepeat(retryLimit, retryInterval);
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
