/*
 * Binds a DataMatrix to a ListView through an attached property. Each new matrix becomes the items
 * source. The view becomes a GridView, reused if it already is one. Its columns are rebuilt with
 * bindings by index into each row array and cell templates from CellTemplateLoader, and the view
 * is then assigned back. Non-ListView targets and null matrices are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// A custom component that displays static data in a list format
    /// </summary>
    public class ListViewExtension
    {
        public static readonly DependencyProperty MatrixSourceProperty = DependencyProperty.RegisterAttached(
            "MatrixSource",
            typeof (DataMatrix),
            typeof (ListViewExtension),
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
            ListView listView = d as ListView;
            DataMatrix dataMatrix = e.NewValue as DataMatrix;
            if (listView == null || dataMatrix == null)
            {
                return;
            }
            listView.ItemsSource = dataMatrix;

            // check listview's view, if it's NOT GridView. we build on the run time.
            // else we reuse existing one. a design-time GridView will ALWAYS update DataContext
            var gridView = listView.View as GridView;
            // An existing GridView, such as one declared at design time, is kept. Only a null or
            // non-GridView view leads to a new one.
            if (gridView == null)
            {
                // The name-bound columns CreateGridView adds are cleared just below, so only the
                // index-bound columns remain.
                gridView = CreateGridView(dataMatrix);
            }

            // re-generate columns
            int columnIndex = 0;
            gridView.Columns.Clear();
            foreach (MatrixColumn column in dataMatrix.Columns)
            {
                // The path "[i]" selects row[i] of each item.
                Binding binding = new Binding(string.Format("[{0}]", columnIndex));
                if (!string.IsNullOrEmpty(column.StringFormat))
                {
                    binding.StringFormat = column.StringFormat;
                }

                GridViewColumn gridColumn = new GridViewColumn
                {
                    Header = column.Name,
                };

                // A null command is passed, and the template is chosen without the 1×1 special
                // case the data grid applies.
                DataTemplate cellTemplate = CellTemplateLoader.GetCellTemplate(column.CellTemplate, binding, columnIndex, dataMatrix.Columns.Count, null);
                if (cellTemplate != null)
                {
                    gridColumn.CellTemplate = cellTemplate;
                }

                gridView.Columns.Add(gridColumn);

                columnIndex++;
            }

            // For a reused GridView this assigns the same object back.
            listView.View = gridView;
        }

        private static GridView CreateGridView(DataMatrix dataMatrix)
        {
            GridView gridView = new GridView();
            for (int i = 0; i < dataMatrix.Columns.Count; i++)
            {
                AddGridViewColumn(gridView, dataMatrix.Columns[i].Name);
            }
            return gridView;
        }

        private static void AddGridViewColumn(GridView gv, string property)
        {
            GridViewColumn gvc = new GridViewColumn();
            gvc.Header = property;
            // Binds by the column name as a property path rather than by position in the row
            // array.
            gvc.DisplayMemberBinding = new System.Windows.Data.Binding(property);
            gv.Columns.Add(gvc);
        }
    }
}
