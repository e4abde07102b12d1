/*
 * Fills a DataGridView with a preview by letting a caller's render callback write into a
 * DataTable. The callback gets two offset renderers, a light one and a dark one, which at last
 * wrap the table renderer with grid shading in two colours.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Talrotro.Util.Report;

namespace Talrotro.Util.Excel {
    /// <summary>
    /// Renders data into a view
    /// </summary>
    public class PreviewRenderer {
        /// <summary>
        /// Renders the data in rendereEvent into the specified view
        /// </summary>
        public static void RenderTableIntoView(Offset offset, DataGridView dataGridView, Action<IReportRenderer, IReportRenderer> renderEvent) {
            DataTable table = new DataTable();
            ReportRendererDataTable dtRenderer = new ReportRendererDataTable(table, null);
            // Grows the table to at least 20 columns and 20 rows before anything is rendered.
            dtRenderer.MinSize( 20 , 20 );

            // When this flag is set, the grid is bound first and the callback runs only once,
            // through the shading renderers.
            if (ApiRegistrySettings.IsDisabledForPreviewOptimization) {
                dataGridView.DataSource = table;
                ReportRendererOffset offsetLight = new ReportRendererOffset(offset, new ReportRendererDataGridViewShading(dtRenderer, dataGridView, Color.LightGray));
                ReportRendererOffset offsetDark = new ReportRendererOffset(offset, new ReportRendererDataGridViewShading(dtRenderer, dataGridView, Color.FromArgb(138,191,244)));
                renderEvent.Invoke(offsetLight, offsetDark);
            } else {
                ReportRendererOffset offsetLight = new ReportRendererOffset(offset, dtRenderer);
                ReportRendererOffset offsetDark  = new ReportRendererOffset(offset, dtRenderer);
                // Otherwise the callback runs twice, so it must give the same output each time:
                // first into the table alone, inside BeginLoadData/EndLoadData, then again through
                // the shading renderers after the table is bound to the grid.
                table.BeginLoadData();
                renderEvent.Invoke(offsetLight, offsetDark);
                dataGridView.DataSource = table;
                table.EndLoadData();
                
                offsetLight = new ReportRendererOffset(offset, new ReportRendererDataGridViewShading(dtRenderer, dataGridView, Color.LightGray));
                offsetDark = new ReportRendererOffset(offset, new ReportRendererDataGridViewShading(dtRenderer, dataGridView, Color.FromArgb(138, 191, 244)));
                renderEvent.Invoke(offsetLight, offsetDark);
            }
        }


    }
}
