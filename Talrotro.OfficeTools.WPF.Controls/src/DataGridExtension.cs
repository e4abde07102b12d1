/*
 * Binds a DataMatrix to a NavPaneDataGrid through an attached property. Each new matrix triggers a
 * full rebuild. The rebuild picks a column width mode, makes the matrix the items source and
 * recreates every column as a template column bound by index into the row arrays. It then chooses
 * the header style and header visibility. Other grid types and null matrices are ignored, so the
 * previous content stays.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Talrotro.OfficeTools.WPF.Controls.Renderer;
using Talrotro.OfficeTools.WPF.Controls.Utils;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>Extensions for DataGrid.</summary>
    public class DataGridExtension
    {
        private const double MAXIMAL_COLUMN_WIDTH_RATIO = 0.25;

        public static readonly DependencyProperty MatrixSourceProperty = DependencyProperty.RegisterAttached(
            "MatrixSource", 
            typeof(DataMatrix), 
            typeof(DataGridExtension), 
            new FrameworkPropertyMetadata(null, OnMatrixSourceChanged));

        public static DataMatrix GetMatrixSource(DependencyObject d)
        {
            return (DataMatrix)d.GetValue(MatrixSourceProperty);
        }

        public static void SetMatrixSource(DependencyObject d, DataMatrix value)
        {
            d.SetValue(MatrixSourceProperty, value);
        }

        private static void OnMatrixSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NavPaneDataGrid dataGrid = d as NavPaneDataGrid;
            bool showHeader = true;
            CellTemplateType cellType = CellTemplateType.None;
            // A null matrix returns here, so clearing the property leaves the old items and
            // columns on screen.
            if (dataGrid == null || e.NewValue == null) 
            {
                return;
            }
            DataMatrix dataMatrix = (e.NewValue as DataMatrix);
            
            ICommand fundCommand = null;

            // The width rule depends on column count. One column gets 1 star and fills the grid,
            // and two columns get 0.5 star each, which gives equal halves. Three or more columns
            // size to content.
            if (dataMatrix.Columns.Count < 2)
            {
                //Make Columns wider to cover the whole grid
                dataGrid.ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            else if (dataMatrix.Columns.Count > 2)
            {
                dataGrid.ColumnWidth = new DataGridLength(1, DataGridLengthUnitType.Auto);
            }
            else
            {
                //Make Columns wider to cover the whole grid
                dataGrid.ColumnWidth = new DataGridLength(0.5, DataGridLengthUnitType.Star);
            }
            // Enumerating the matrix yields its rows, so every item is an object[].
            dataGrid.ItemsSource = dataMatrix;

            // re-generate columns
            int columnIndex = 0;
            // Columns are cleared first, so assigning a new matrix replaces the old columns rather
            // than adding to them.
            dataGrid.Columns.Clear();
            foreach (MatrixColumn column in dataMatrix.Columns)
            {
                // Headers are shown as soon as any single column has a name. For example, names ""
                // and "Price" show the header row for both columns.
                if (showHeader && !string.IsNullOrEmpty(column.Name))
                {
                    showHeader = false;
                }

                // The path "[0]", "[1]" and so on indexes into the row array, so column i shows
                // row[i].
                System.Windows.Data.Binding binding = new Binding(string.Format("[{0}]", columnIndex));
                if (!string.IsNullOrEmpty(column.StringFormat))
                {
                    binding.StringFormat = column.StringFormat;
                }

                DataGridTemplateColumn gridColumn = new DataGridTemplateColumn()
                {
                    Header = column.Name,
                };
                // cellType is overwritten on every pass. After the loop it holds the last column's
                // type, and that type alone chooses the header style. With no columns it stays
                // None.
                cellType = column.CellTemplate;
                DataTemplate cellTemplate = null;
                // A 1×1 matrix uses the single-cell template. It skips the type-specific templates
                // and the gridline change below.
                if (dataMatrix.Columns.Count == 1 && dataMatrix.Rows.Count == 1)
                {
                    cellTemplate = CellTemplateLoader.GetSingleCellTemplate(binding);    
                } else
                {
                    // A single RelayCommand is created the first time it is needed and shared by
                    // every fundamental column in this rebuild. Other column types get null.
                    if (column.CellTemplate == CellTemplateType.FundamentalValueType && fundCommand == null)
                    {
                        fundCommand = new RelayCommand((param => dataGrid.CallContextMenuCommandEventNotifier()));
                    }
                    cellTemplate = CellTemplateLoader.GetCellTemplate(column.CellTemplate, binding, columnIndex, dataMatrix.Columns.Count, fundCommand);
                    // Set GridLinesVisibility to vertical if Special, History or Fundamental Type cell
                    if (column.CellTemplate == CellTemplateType.HistoryValueType || column.CellTemplate == CellTemplateType.SpecialReferenceValueType || column.CellTemplate == CellTemplateType.FundamentalValueType)
                    {
                        // Nothing here switches the gridlines back, so vertical lines stay on this
                        // grid for later matrices too.
                        dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Vertical;
                        dataGrid.VerticalGridLinesBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(21, 74, 147));
                    }
                }

                if (cellTemplate != null)
                {
                    gridColumn.CellTemplate = cellTemplate;
                }

                dataGrid.Columns.Add(gridColumn);

                columnIndex++;
            }

            // set column header style
            dataGrid.ColumnHeaderStyle = StylesLoader.GetColumnHeaderStyle(cellType);
            
            // No named columns, or no columns at all, hides the header row entirely.
            if (showHeader)
            {
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;
            }
            else
            {
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            }
        }
    }
}
