#region

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.Models;

#endregion

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     DataGrid (ItemsControl) containing the fields and their values of a given XLReferenceShape.
    /// </summary>
    public partial class ShapeUpdateItemsDataGrid : IShapeUpdateItemsDataGrid
    {

        /// <summary>
        /// Static and kept separate from the Txt variant's widths, so it holds the widths of this
        /// grid type only.
        /// </summary>
        static double[] columnWidths = null;
        /// <summary>
        ///     Constructor.
        /// </summary>
        public ShapeUpdateItemsDataGrid()
        {
            InitializeComponent();
            // When the host is Word, the first column is collapsed.
            if (ApplicationProperties.GlobalProperties.ContainsKey("HostApplication") && ApplicationProperties.GlobalProperties["HostApplication"].ToString().CompareTo("msword") == 0)
                    Grid.Columns.ElementAt(0).Visibility = Visibility.Collapsed;
            if (columnWidths != null)
            for (int i = 0; i < Grid.Columns.Count; i++){
                Grid.Columns.ElementAt(i).Width = new System.Windows.Controls.DataGridLength(columnWidths[i]);
            }

        }

        /// <summary>
        /// Kept widths are applied when the next instance is built. The array is sized on the first
        /// backup only.
        /// </summary>
        public void backupColumnWidths()
        {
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
    }
}
