/*
 * A data grid of shape update items that hides its first column when the host application property
 * is "msword". It restores column widths saved by any earlier instance and scrolls to the last row
 * when bound data arrives. Width saving is explicit: a caller runs backupColumnWidths before the
 * grid goes away, and the next instance's constructor applies the widths.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Talrotro.OfficeTools.LinkManagerUI.Models;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     DataGrid (ItemsControl) containing the fields and their values of a given XLReferenceShape.
    /// </summary>
    public partial class ShapeUpdateItemsDataGridTxt : IShapeUpdateItemsDataGrid
    {

        /// <summary>
        /// Static, so the widths are shared by every instance of this class; null until the first
        /// backup.
        /// </summary>
        static double[] columnWidths = null;
        /// <summary>
        ///     Constructor.
        /// </summary>
        public ShapeUpdateItemsDataGridTxt()
        {
            InitializeComponent();
            if (ApplicationProperties.GlobalProperties.ContainsKey("HostApplication") && ApplicationProperties.GlobalProperties["HostApplication"].ToString().CompareTo("msword") == 0)
                    Grid.Columns.ElementAt(0).Visibility = Visibility.Collapsed;
            // The restore relies on the saved array having an entry for each column, as sized on
            // the first backup.
            if (columnWidths != null)
            for (int i = 0; i < Grid.Columns.Count; i++){
                Grid.Columns.ElementAt(i).Width = new System.Windows.Controls.DataGridLength(columnWidths[i]);
            }

        }

        public void backupColumnWidths()
        {
            // The array is allocated only on the first call and reused after that.
            if (columnWidths == null)
                columnWidths = new double[Grid.Columns.Count];

            for (int i = 0; i < Grid.Columns.Count; i++)
            {
                columnWidths[i] = Grid.Columns.ElementAt(i).ActualWidth;
            }
        }

        /// <summary>
        ///     Wrapper for the DataGrid element contained in this user control. For external access use.
        /// </summary>
        public DataGrid Grid
        {
            get { return mGrid; }
        }

        private void mGrid_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (mGrid.Items.Count > 0)
            {
               // When the grid template's first visual child is a Decorator wrapping a
               // ScrollViewer, it scrolls to the end so the newest items show; any other template
               // structure is left unscrolled.
               var border = VisualTreeHelper.GetChild(mGrid, 0) as Decorator;
               if (border != null)
               {
                  var scroll = border.Child as ScrollViewer;
                  if (scroll != null)
                  {
                     scroll.ScrollToEnd();
                  }
               }
            }
        }
    }
}
