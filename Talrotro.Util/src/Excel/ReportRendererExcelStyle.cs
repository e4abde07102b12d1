/*
 * Chooses for each block between writing font styles and writing formulas, based on a type tag the
 * block exposes at index [-1, -1]. Style-typed blocks become a command that sends the whole array
 * to the Excel font helper. All other blocks go to the no-ranges path, which tries a range write
 * and falls back to per-cell writes.
 */
using Talrotro.Util.Report;
using Talrotro.Util.Threading;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util.Excel
{
    /// <summary>
    /// Lets a block tagged as CellStyle or Dynamic write font styles instead of formulas. Any other block
    /// falls through to the no-ranges formula path.
    /// </summary>
    public class ReportRendererExcelStyle : ReportRendererExcelNoRanges
    {
        public ReportRendererExcelStyle(Application excelApp, int tryLimit, int retryInterval)
            : base(excelApp, tryLimit, retryInterval)
        {
        }

        protected override ICommand CreateRenderRangeCommand(Application excelApp, ExcelAddress range, IReportData fontStyles)
        {
            ReportDataExcelType customType = ReportDataExcelType.Default;
            try
            {
                // The [-1, -1] entry is read as a tag, not data. If the indexer throws or the
                // value is not a ReportDataExcelType, the block is treated as Default.
                object customTypeObj = fontStyles[-1, -1];
                if (customTypeObj is ReportDataExcelType)
                {
                    customType = (ReportDataExcelType)customTypeObj;
                }
            }
            catch { }

            // ExpressData's style blocks answer Dynamic; they are font styles too.
            if (customType == ReportDataExcelType.CellStyle || customType == ReportDataExcelType.Dynamic)
            {
                return new SetFontCommand(excelApp, range, ReportDataAdaptor.ToArray(fontStyles));
            }
            else
            {
                // Resolves to ReportRendererExcelNoRanges's override, so formula blocks keep its
                // per-cell failover.
                return base.CreateRenderRangeCommand(excelApp, range, fontStyles);
            }
        }

        private class SetFontCommand : ICommand
        {
            private readonly Application excel;
            private readonly ExcelAddress range;
            private readonly object[,] data;

            public SetFontCommand(Application excel, ExcelAddress range, object[,] data)
            {
                this.excel = excel;
                this.range = range;
                this.data = data;
            }

            void ICommand.Execute()
            {
                ExcelUtilVba.SetFont(excel, range.ToString(), data);
            }
        }
    }
}
