/*
 * Renderer decorator that shades, in a DataGridView, every grid cell covered by a report layout
 * with one background colour. Formatting, sheet and naming calls are passed on to an underlying
 * renderer. The layout itself reaches the underlying renderer only when
 * ApiRegistrySettings.IsDisabledForPreviewOptimization is true; the shading is applied either way.
 */
namespace Talrotro.Util.Report
{
    using Talrotro.Util.Report;

    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class ReportRendererDataGridViewShading : IReportRenderer
    {
        private readonly IReportRenderer underlying;
        
        private readonly DataGridView view;

        /// <summary>
        /// One style object is shared by every shaded cell, so a later change to it affects all of
        /// them.
        /// </summary>
        private DataGridViewCellStyle shading;

        public ReportRendererDataGridViewShading(IReportRenderer underlying, DataGridView view, Color shadingColor)
        {
            this.underlying = underlying;
            this.view = view;
            this.shading = new DataGridViewCellStyle();
            this.shading.BackColor = shadingColor; 
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            this.underlying.OnSuggestedFormat(address, format);
        }
        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new System.NotImplementedException();
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            if (ApiRegistrySettings.IsDisabledForPreviewOptimization)
            {
                this.underlying.OnReportLayout(address, reportLayout);
            }

            for (int i = 0; i < reportLayout.Count; i++)
            {
                IReportData reportData = reportLayout.Values(i);
                Offset topLeft = reportLayout.TopLeft(i);
                
                // The address column and row plus the block offset are used directly as grid
                // indices. A block at (1, 2) under an address with ColumnNum 3 and RowNum 4 starts
                // at grid column 4, row 6. A cell beyond the grid's rows or cells throws.
                int c = address.ColumnNum + topLeft.col;
                int r = address.RowNum + topLeft.row;

                for (int row = 0; row < reportData.Rows; row++)
                {
                    int rr = r + row;
                    for (int col = 0; col < reportData.Columns; col++)
                    {
                        int cc = c + col;
                        
                        view.Rows[rr].Cells[cc].Style = this.shading;
                    }
                }
            }
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            this.underlying.GotoNewSheet(name, createNewBook);
        }

        public void NameCurrentSheetRange(string name)
        {
            this.underlying.NameCurrentSheetRange(name);
        }
    }
}
