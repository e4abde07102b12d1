/*
 * Defines attached boolean flags for data grid cells, all defaulting to false: an editable flag,
 * four per-side selection-border flags, four per-side mouse-over flags and one combined
 * mouse-over-selection-border flag. Only the four mouse-over side flags have change callbacks.
 * Each callback sends its new value to SetIsMouseOverSelectedBorder. That method writes the
 * combined flag on the cell and copies or clears the enclosing grid's cursor. The editable and
 * selection-border flags only store values for bindings or styles to read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Talrotro.OfficeTools.WPF.Controls.Utils;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>This class contains the attached properties for data grid cell borders.</summary>
    public class DataGridCellExtension
    {
        /// <summary>
        /// Stores a value only. No callback runs when it changes.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.RegisterAttached("IsEditable", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false));

        public static bool GetIsEditable(DependencyObject d)
        {
            return (bool)d.GetValue(IsEditableProperty);
        }

        public static void SetIsEditable(DependencyObject d, bool value)
        {
            d.SetValue(IsEditableProperty, value);
        }

        /// <summary>
        /// Written only by SetIsMouseOverSelectedBorder. It follows the side flag that changed
        /// last, and it is forced to false while the left mouse button is held.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverSelectionBorderProperty =
        DependencyProperty.RegisterAttached("IsMouseOverSelectionBorder", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false));

        public static bool GetIsMouseOverSelectionBorder(DependencyObject d)
        {
            return (bool)d.GetValue(IsMouseOverSelectionBorderProperty);
        }

        public static void SetIsMouseOverSelectionBorderProperty(DependencyObject d, bool value)
        {
            d.SetValue(IsMouseOverSelectionBorderProperty, value);
        }

        /// <summary>
        /// WPF runs the callback only when the value actually changes. Setting true twice in a row
        /// therefore updates the combined flag once.
        /// </summary>
        public static DependencyProperty IsMouseOverLeftBorderProperty = DependencyProperty.RegisterAttached("IsMouseOverLeftBorder", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false, OnIsMouseOverLeftBorderChanged));

        public static bool GetIsMouseOverLeftBorder(DependencyObject d)
        {
            return (bool)d.GetValue(IsMouseOverLeftBorderProperty);
        }

        public static void SetIsMouseOverLeftBorder(DependencyObject d, bool value)
        {
            d.SetValue(IsMouseOverLeftBorderProperty, value);
        }

        private static void OnIsMouseOverLeftBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The "as" cast yields null when the flag is attached to something other than a
            // DataGridCell. The helper then returns without doing anything.
            var dataGridCell = d as DataGridCell;
            // The combined flag takes the value of the side that just changed, not an OR of all
            // four sides. For example, if top is true and left then turns false, the combined flag
            // becomes false.
            SetIsMouseOverSelectedBorder(dataGridCell, (bool)e.NewValue);
        }

        /// <summary>
        /// Works the same way as the left-side flag. Any change is passed straight into the
        /// combined flag.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverTopBorderProperty = DependencyProperty.RegisterAttached("IsMouseOverTopBorder", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false, OnIsMouseOverTopBorderChanged));

        public static bool GetIsMouseOverTopBorder(DependencyObject d)
        {
            return (bool)d.GetValue(IsMouseOverTopBorderProperty);
        }

        public static void SetIsMouseOverTopBorder(DependencyObject d, bool value)
        {
            d.SetValue(IsMouseOverTopBorderProperty, value);
        }

        private static void OnIsMouseOverTopBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGridCell = d as DataGridCell;
            SetIsMouseOverSelectedBorder(dataGridCell, (bool)e.NewValue);
        }

        /// <summary>
        /// Works the same way as the left-side flag. Any change is passed straight into the
        /// combined flag.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverRightBorderProperty = DependencyProperty.RegisterAttached("IsMouseOverRightBorder", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false, OnIsMouseOverRightBorderChanged));

        public static bool GetIsMouseOverRightBorder(DependencyObject d)
        {
            return (bool)d.GetValue(IsMouseOverRightBorderProperty);
        }

        public static void SetIsMouseOverRightBorder(DependencyObject d, bool value)
        {
            d.SetValue(IsMouseOverRightBorderProperty, value);
        }

        private static void OnIsMouseOverRightBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGridCell = d as DataGridCell;
            SetIsMouseOverSelectedBorder(dataGridCell, (bool)e.NewValue);
        }

        /// <summary>
        /// Works the same way as the left-side flag. Any change is passed straight into the
        /// combined flag.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverBottomBorderProperty = DependencyProperty.RegisterAttached("IsMouseOverBottomBorder", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false, OnIsMouseOverBottomBorderChanged));

        public static bool GetIsMouseOverBottomBorder(DependencyObject d)
        {
            return (bool)d.GetValue(IsMouseOverBottomBorderProperty);
        }

        public static void SetIsMouseOverBottomBorder(DependencyObject d, bool value)
        {
            d.SetValue(IsMouseOverBottomBorderProperty, value);
        }

        private static void OnIsMouseOverBottomBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGridCell = d as DataGridCell;
            SetIsMouseOverSelectedBorder(dataGridCell, (bool)e.NewValue);
        }

        /// <summary>
        /// The four selection-side flags store values only. No logic in this class reads or writes
        /// them.
        /// </summary>
        public static readonly DependencyProperty IsLeftBorderOnSelectionProperty =
            DependencyProperty.RegisterAttached("IsLeftBorderOnSelection", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false));

        public static bool GetIsLeftBorderOnSelection(DependencyObject d)
        {
            return (bool)d.GetValue(IsLeftBorderOnSelectionProperty);
        }

        public static void SetIsLeftBorderOnSelection(DependencyObject d, bool value)
        {
            d.SetValue(IsLeftBorderOnSelectionProperty, value);
        }

        public static readonly DependencyProperty IsTopBorderOnSelectionProperty =
            DependencyProperty.RegisterAttached("IsTopBorderOnSelection", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false));

        public static bool GetIsTopBorderOnSelection(DependencyObject d)
        {
            return (bool)d.GetValue(IsTopBorderOnSelectionProperty);
        }

        public static void SetIsTopBorderOnSelection(DependencyObject d, bool value)
        {
            d.SetValue(IsTopBorderOnSelectionProperty, value);
        }

        public static readonly DependencyProperty IsRightBorderOnSelectionProperty =
            DependencyProperty.RegisterAttached("IsRightBorderOnSelection", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false));

        public static bool GetIsRightBorderOnSelection(DependencyObject d)
        {
            return (bool)d.GetValue(IsRightBorderOnSelectionProperty);
        }

        public static void SetIsRightBorderOnSelection(DependencyObject d, bool value)
        {
            d.SetValue(IsRightBorderOnSelectionProperty, value);
        }

        public static readonly DependencyProperty IsBottomBorderOnSelectionProperty =
            DependencyProperty.RegisterAttached("IsBottomBorderOnSelection", typeof(bool), typeof(DataGridCellExtension), new PropertyMetadata(false));

        public static bool GetIsBottomBorderOnSelection(DependencyObject d)
        {
            return (bool)d.GetValue(IsBottomBorderOnSelectionProperty);
        }

        public static void SetIsBottomBorderOnSelection(DependencyObject d, bool value)
        {
            d.SetValue(IsBottomBorderOnSelectionProperty, value);
        }

        /// <summary>Sets if mouse is over selected border.</summary>
        private static void SetIsMouseOverSelectedBorder(DataGridCell dataGridCell, bool isMouseOver)
        {
            // The row and the grid are found by walking up the visual tree from the cell. Both
            // stay null when there is no cell.
            DataGridRow dataGridRow = null;
            DataGrid dataGrid = null;
            if (dataGridCell != null)
            {
                dataGridRow = dataGridCell.GetVisualParent<DataGridRow>();
                dataGrid = dataGridCell.GetVisualParent<DataGrid>();
            }
            // A null cell exits here, before any flag or cursor is written.
            if (dataGridCell == null)
            {
                return;
            }
            // if we're already draging the selection, we set mouse hover attribute to false to avoid drawing the
            // border twice. 
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // While dragging, the combined flag is forced to false whatever isMouseOver says.
                // Setting the grid's cursor to null lets it fall back to its inherited cursor.
                dataGridCell.SetValue(IsMouseOverSelectionBorderProperty, false);

                // The cursor changes only when the cell sits inside both a row and a grid. A loose
                // cell gets the flag set but leaves every cursor as it is.
                if (dataGridRow != null && dataGrid != null)
                {
                    dataGrid.Cursor = null;
                }
            }
            else
            {
                // With no button held, the combined flag simply mirrors the incoming value.
                dataGridCell.SetValue(IsMouseOverSelectionBorderProperty, isMouseOver);

                if (dataGridRow != null && dataGrid != null)
                {
                    // Copies the cursor the cell currently carries onto the whole grid, so it
                    // still shows when the pointer leaves the cell's own area.
                    dataGrid.Cursor = dataGridCell.Cursor;
                }
            }
        }
    }
}
