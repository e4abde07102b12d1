/*
 * Adds a fallback to the base renderer's block writing. Each block is first written as one range
 * by the base class's command. The first VbeException from that path switches this renderer
 * instance into a mode where the failing block and every later block are written through the
 * SetTalrotroFormulaOneByOne macro. The mode flag lives on the renderer and is never cleared, so
 * after one failure all remaining blocks for this instance take that path. Commands still run
 * inside the base class's locked retry loop.
 */
using Talrotro.Util.Report;
using Talrotro.Util.Threading;
using Microsoft.Office.Interop.Excel;
using System;
using System.Reflection;

namespace Talrotro.Util.Excel
{
    public class ReportRendererExcelNoRanges : ReportRendererExcel
    {
        /// <summary>
        /// Shared by every SetFormula command this renderer creates, and set only when a range
        /// write fails.
        /// </summary>
        private bool failoverMode;

        public ReportRendererExcelNoRanges(Application excelApp, int tryLimit, int retryInterval)
            : base(excelApp, tryLimit, retryInterval)
        {
        }
        protected override ICommand CreateRenderRangeCommand(Application excelApp, ExcelAddress range, IReportData formulas)
        {
            return new SetFormula(CreateUnderlyingRangeCommand(excelApp, range, formulas), this, excelApp, range, formulas);
        }

        /// <summary>
        /// Calls the base class's range write directly, so the nested command wraps the plain
        /// formula command and not this override.
        /// </summary>
        private ICommand CreateUnderlyingRangeCommand(Microsoft.Office.Interop.Excel.Application excelApp, ExcelAddress range, IReportData formulas)
        {
            return base.CreateRenderRangeCommand(excelApp, range, formulas);
        }

        private class SetFormula : ICommand
        {
            private readonly ICommand underlying;
            private readonly ReportRendererExcelNoRanges renderer;
            private readonly Application excel;
            private readonly ExcelAddress range;
            private readonly IReportData formulas;
            public SetFormula(ICommand underlying, ReportRendererExcelNoRanges renderer, Application excel, ExcelAddress range, IReportData formulas)
            {
                this.underlying = underlying;
                this.renderer = renderer;
                this.excel = excel;
                this.range = range;
                this.formulas = formulas;
            }
            /// <summary>
            /// Exceptions of other types are not caught here and return to the base class's retry
            /// loop.
            /// </summary>
            public void Execute()
            {
                if (!renderer.failoverMode)
                {
                    try
                    {
                        underlying.Execute();
                    }
                    catch (ExcelUtilVba.VbeException vbeException)
                    {
                        LOGGER.ErrorException("Range rendering failed, falling back to single cell rendering", vbeException);
                        renderer.failoverMode = true;
                        // The block that just failed is rewritten at once through the macro, so it
                        // is not dropped.
                        SetFormulaOneByOne();
                    }
                }
                else
                {
                    SetFormulaOneByOne();
                }
            }
            private void SetFormulaOneByOne()
            {
                int columns = formulas.Columns;
                int rows = formulas.Rows;
                // Only the top-left cell's address is passed; the macro receives it together with
                // the whole block array.
                ExcelAddress addr = range.Resize(1, 1);
                // Application.Run's unused optional arguments are filled with Missing.Value.
                excel.Run("SetTalrotroFormulaOneByOne", addr.ToString(), ReportDataAdaptor.ToArray(formulas),
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            }
        }
        /// <summary>
        /// The base class's logger is private, so the nested command needs this one.
        /// </summary>
        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();
    }
}
