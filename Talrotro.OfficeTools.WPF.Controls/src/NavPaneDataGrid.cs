using Talrotro.OfficeTools.WPF.Controls.Utils;
using Talrotro.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// A NavPaneDataGrid implementation that perform all the borders and selection within it
    /// and works nicely all together also for copy paste.
    /// </summary>
    public class NavPaneDataGrid: DataGrid, IDisposable
    {
        /// <summary>
        /// OnContextMenuCommand handler signature.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">Event arguments.</param>
        public delegate void OnContextMenuCommandHandler(object sender, EventArgs e);

        /// <summary>
        /// Indicates whether we are in refresh mode.
        /// </summary>
        private bool _isInRefreshMode;

        /// <summary>
        /// Indicates if a selection perform with a right click.
        /// </summary>
        private bool _rightClickSelection;

        /// <summary>
        /// Indicates whether we are performing a selection.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Indicates whether we are performing a single cell drag and drop operation.
        /// </summary>
        private bool _isInSingleCellDragAndDrop;

        /// <summary>
        /// Indicates whether can edit or not the data that the data grid
        /// contains.
        /// </summary>
        private bool _isEditable;

        /// <summary>
        /// Indicates whether the nav pane has selected cells.
        /// </summary>
        private bool _hasSelectedCells;

        /// <summary>
        /// The selected data to copy.
        /// </summary>
        private StringBuilder _selectedData;

        /// <summary>
        /// List of the selected cells tracking info for refresh mode.
        /// </summary>
        private List<CellTrackingInfo> _multipleSelectionData;

        /// <summary>
        /// List of the currently selected data grid cells.
        /// </summary>
        private List<DataGridCell> _selectedDataGridCells;

        /// <summary>
        /// The current cell selected by a single point selection.
        /// </summary>
        private DataGridCell _currentSinglePointCell;

        /// <summary>
        /// A const to represent the type of the internal text box used for editing.
        /// </summary>
        private const string INTERNAL_TEXTBOX_TYPE = "System.Windows.Controls.TextBoxView";

        /// <summary>
        /// The OnContextMenuCommand event
        /// </summary>
        public event OnContextMenuCommandHandler OnContextMenuCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavPaneDataGrid"/> class.
        /// </summary>
        public NavPaneDataGrid()
        {
            _selectedData = new StringBuilder();
            _multipleSelectionData = new List<CellTrackingInfo>();
            _selectedDataGridCells = new List<DataGridCell>();

            this.SelectedCellsChanged += NavPaneDataGrid_SelectedCellsChanged;
            this.PreviewMouseLeftButtonDown += NavPaneDataGrid_PreviewMouseLeftButtonDown;
            this.MouseLeftButtonUp += NavPaneDataGrid_MouseLeftButtonUp;
            this.PreviewMouseRightButtonDown += NavPaneDataGrid_PreviewMouseRightButtonDown;
            this.MouseRightButtonUp += NavPaneDataGrid_MouseRightButtonUp;
            this.LayoutUpdated += NavPaneDataGrid_LayoutUpdated;
            this.KeyUp += NavPaneDataGrid_KeyUp;
        }

        /// <summary>
        /// Calls the context menu command event notifier.
        /// Do not call event directly - need to pass the object implementing the event as the sender.
        /// </summary>
        public void CallContextMenuCommandEventNotifier()
        {
            // Raised with this grid as the sender. Nothing happens when there are no subscribers.
            if (OnContextMenuCommand != null)
            {
                this.OnContextMenuCommand(this, new EventArgs());
            }
        }

        /// <summary>
        /// A Key-Up event handler.
        /// </summary>
        /// <param name="sender">The object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void NavPaneDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape removes the borders, the tracking data and the cell selection.
            if (e.Key == Key.Escape)
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// Handles the SelectedCellsChanged event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectedCellsChangedEventArgs"/> instance containing the event data.</param>
        private void NavPaneDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                this.Refresh();

                // _isBusy stays true until ApplySingleBorderSelection,
                // ApplyMultipleBorderSelection or ClearSelection finishes.
                if (e.AddedCells != null && e.AddedCells.Count > 0)
                {
                    _isBusy = true;
                }

                if (_isInRefreshMode)
                {
                    // In refresh mode the grid can report no selected cells while tracking data
                    // still exists. Returning here skips the right-click reset, so the tracked
                    // selection survives until LayoutUpdated restores it.
                    if (this.SelectedCells.Count == 0 && _multipleSelectionData.Count > 0)
                    {
                        return;
                    }
                }

                // The flag is set by the right-button handlers. The next selection change after a
                // right-click resets the borders to the single cell at SelectedCells[0].
                if (_rightClickSelection)
                {
                    _rightClickSelection = false;
                    ClearSelection();
                    ApplySingleBorderSelection();
                }
            }
            catch (Exception ex)
            {
                LoggerFacade.SafeWrite(TraceLevel.Error, "Failed to perfrom data grid cell selection.", ex);
            }
        }

        /// <summary>
        /// Handles the LayoutUpdated event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void NavPaneDataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated runs after every layout pass. In refresh mode the tracked borders are
            // therefore reapplied each time rows are regenerated, for as long as tracking data
            // exists. ClearSelection empties that list, which stops this.
            if (_multipleSelectionData.Count > 0 && _isInRefreshMode)
            {
                Reselect();
            }
        }

        /// <summary>
        /// Handles the MouseRightButtonUp event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void NavPaneDataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Set before the count checks, so a following selection change still triggers the
            // single-cell reset even when nothing is selected now.
            _rightClickSelection = true;

            if (this.SelectedCells.Count == 0)
            {
                return;
            }

            if (this.SelectedCells.Count == 1)
            {
                ApplySingleBorderSelection();
            }
            else
            {
                ApplyMultipleBorderSelection();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonUp event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void NavPaneDataGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectedCells.Count == 0)
            {
                return;
            }

            if (this.SelectedCells.Count == 1)
            {
                _isInSingleCellDragAndDrop = true;
                ApplySingleBorderSelection();
            }
            else
            {
                _isInSingleCellDragAndDrop = false;
                _currentSinglePointCell = null;
                ApplyMultipleBorderSelection();
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void NavPaneDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.SelectedCells.Count == 0)
            {
                return;
            }

            if (this.SelectedCells.Count == 1)
            {
                _isInSingleCellDragAndDrop = true;
                ApplySingleBorderSelection();
            }
            else
            {
                _isInSingleCellDragAndDrop = false;
                _currentSinglePointCell = null;
                ApplyMultipleBorderSelection();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void NavPaneDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isBusy = true;
            DataGridCell cell = (e.OriginalSource as DependencyObject).GetVisualParent<DataGridCell>();

            // Pressing on any cell other than the last single-point cell, or outside a cell, ends
            // single-cell drag mode.
            if (cell == null || (cell != null && cell.Equals(_currentSinglePointCell) == false))
            {
                _isInSingleCellDragAndDrop = false;
            }

            // While the cursor is the hand, or a single cell is being dragged, the press is marked
            // handled so the grid does not change its selection.
            if (this.Cursor == Cursors.Hand || _isInSingleCellDragAndDrop)
            {
                e.Handled = true;
                return;
            }

            // A press on cell text clears the custom borders before the grid starts the new
            // selection. The editing text box is matched by its full type name because that type
            // is not public.
            if (e.OriginalSource is TrimmedTextBlock || e.OriginalSource is TextBlock || e.OriginalSource.GetType().FullName == INTERNAL_TEXTBOX_TYPE)
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseRightButtonDown event of the NavPaneDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void NavPaneDataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _rightClickSelection = true;

            // Check indeed if the cell is on selection, if not, 
            // clear selection and be prepared for the new one.
            var cell = (e.OriginalSource as DependencyObject).GetVisualParent<DataGridCell>();

            // Right-clicking a cell that is already selected keeps the current selection and its
            // borders. Any other right-click clears them first.
            if (cell != null && cell.IsSelected)
            {
                return;
            }

            ClearSelection();
        }

        /// <summary>
        /// Applies the single border selection over the only 1 selected cell.
        /// </summary>
        private void ApplySingleBorderSelection()
        {
            if (this.SelectedCells.Count == 0)
            {
                return;
            }

            try
            {
                // Each item must be an object[] holding a RowDataValue at every column's
                // DisplayIndex. The RowDataValue's own RowIndex and ColumnIndex, not the item's
                // position, locate the cell. Any exception in this block ends the method silently,
                // leaving _isBusy and _hasSelectedCells unchanged.
                var rowDataValue = (RowDataValue)((object[])this.SelectedCells[0].Item)[this.SelectedCells[0].Column.DisplayIndex];
                DataGridRow rowContainer;
                var cell = GetCell(rowDataValue.RowIndex, rowDataValue.ColumnIndex, out rowContainer);
                _currentSinglePointCell = cell;
                // The row's rendered height is read before the borders change and assigned back
                // afterwards as a fixed Height, pinning the row at that height.
                double rowHeight = 0;
                // Truncated so that SelectedData holds exactly this one cell's text.
                _selectedData.Length = 0;

                if (rowContainer != null)
                {
                    rowHeight = rowContainer.ActualHeight;
                }

                if (cell != null)
                {
                    for (int i = 0; i < _selectedDataGridCells.Count; i++)
                    {
                        _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty, false);
                        _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty, false);
                        _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty, false);
                        _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty, false);
                    }

                    _multipleSelectionData.Clear();
                    _selectedDataGridCells.Clear();
                    _selectedDataGridCells.Add(cell);

                    cell.SetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty, true);
                    cell.SetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty, true);
                    cell.SetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty, true);
                    cell.SetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty, true);
                    // Tracking entry that Reselect uses to restore this cell with all four
                    // borders.
                    _multipleSelectionData.Add(new CellTrackingInfo()
                    {
                        RowIndex = rowDataValue.RowIndex,
                        ColumnIndex = rowDataValue.ColumnIndex,
                        BottomBorderSelection = true,
                        LeftBorderSelection = true,
                        RightBorderSelection = true,
                        TopBorderSelection = true
                    });

                    if (rowContainer != null)
                    {
                        rowContainer.Height = rowHeight;
                    }
                }

                this.BuildFormulasLayout(rowDataValue);
                _isBusy = false;
                _hasSelectedCells = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the multiple border selection across the selected cells.
        /// </summary>
        private void ApplyMultipleBorderSelection()
        {
            double rowHeight = 0;
            // -1 is replaced by the first cell's row when i is 0, so the first cell never starts
            // with a line break.
            int currentRowIndex = -1;
            RowDataValue rowDataValue = null;
            DataGridCell cell = null;
            DataGridRow containerRow = null;

            _selectedData.Length = 0;

            for (int i = 0; i < this.SelectedCells.Count; i++)
            {
                rowDataValue = (RowDataValue)((object[])this.SelectedCells[i].Item)[this.SelectedCells[i].Column.DisplayIndex];
                cell = GetCell(rowDataValue.RowIndex, rowDataValue.ColumnIndex, out containerRow);

                // The text block's context menu is hidden for every cell in a multi-cell
                // selection. ClearSelection makes it visible again.
                TrimmedTextBlock trimmedTextBlock = cell == null ? null : cell.GetVisualChild<TrimmedTextBlock>();
                if (trimmedTextBlock != null && trimmedTextBlock.ContextMenu != null)
                {
                    trimmedTextBlock.ContextMenu.Visibility = Visibility.Hidden;
                }

                if (i == 0)
                {
                    currentRowIndex = rowDataValue.RowIndex;
                }

                if (cell == null)
                {
                    continue;
                }

                if (containerRow != null)
                {
                    rowHeight = containerRow.ActualHeight;
                }

                // Cells on the grid's outer edges always get the border on that side. These checks
                // must run before the neighbour checks below, so that row or column -1,
                // Columns.Count or Items.Count is never looked up.
                if (rowDataValue.ColumnIndex == 0)
                {
                    cell.SetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty, true);
                }

                if (rowDataValue.RowIndex == 0)
                {
                    cell.SetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty, true);
                }

                if (rowDataValue.ColumnIndex == this.Columns.Count - 1)
                {
                    cell.SetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty, true);
                }

                if (rowDataValue.RowIndex == this.Items.Count - 1)
                {
                    cell.SetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty, true);
                }

                // An inner side gets a border only when the neighbouring cell on that side is not
                // selected, so a rectangular block ends up with borders on its outline only.
                // Example: in a 2x2 block at rows 3-4, columns 1-2, the cell at (3,1) gets only
                // left and top borders.
                if ((bool)cell.GetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty) == false)
                {
                    DataGridRow row = null;
                    // GetCell may scroll the neighbour into view to realize it, so building the
                    // outline can move the viewport.
                    DataGridCell dgc = GetCell(rowDataValue.RowIndex, rowDataValue.ColumnIndex - 1, out row);
                    if (dgc == null || dgc.IsSelected == false)
                    {
                        cell.SetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty, true);
                    }
                }

                if ((bool)cell.GetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty) == false)
                {
                    DataGridRow row = null;
                    DataGridCell dgc = GetCell(rowDataValue.RowIndex - 1, rowDataValue.ColumnIndex, out row);
                    if (dgc == null || dgc.IsSelected == false)
                    {
                        cell.SetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty, true);
                    }
                }

                if ((bool)cell.GetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty) == false)
                {
                    DataGridRow row = null;
                    DataGridCell dgc = GetCell(rowDataValue.RowIndex, rowDataValue.ColumnIndex + 1, out row);
                    if (dgc == null || dgc.IsSelected == false)
                    {
                        cell.SetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty, true);
                    }
                }

                if ((bool)cell.GetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty) == false)
                {
                    DataGridRow row = null;
                    DataGridCell dgc = GetCell(rowDataValue.RowIndex + 1, rowDataValue.ColumnIndex, out row);
                    if (dgc == null || dgc.IsSelected == false)
                    {
                        cell.SetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty, true);
                    }
                }

                if (containerRow != null)
                {
                    containerRow.Height = rowHeight;
                }

                // Text is built in SelectedCells order. A change of row index starts a new line,
                // and any other cell after the first is preceded by a tab. Example: cells a, b on
                // row 2 and c, d on row 3 give "a\tb\r\nc\td". Rows come out grouped only if
                // SelectedCells lists the cells of each row one after another.
                if (rowDataValue.RowIndex != currentRowIndex)
                {
                    currentRowIndex = rowDataValue.RowIndex;
                    _selectedData.Append("\r\n");
                }
                else if(_selectedData.Length > 0)
                {
                    _selectedData.Append("\t");
                }

                BuildFormulasLayout(rowDataValue);

                _multipleSelectionData.Add(new CellTrackingInfo()
                {
                    ColumnIndex = rowDataValue.ColumnIndex,
                    RowIndex = rowDataValue.RowIndex,
                    LeftBorderSelection = (bool)cell.GetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty),
                    TopBorderSelection = (bool)cell.GetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty),
                    RightBorderSelection = (bool)cell.GetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty),
                    BottomBorderSelection = (bool)cell.GetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty),
                });

                _selectedDataGridCells.Add(cell);
            }

            _isBusy = false;
            _hasSelectedCells = true;
        }

        /// <summary>
        /// Builds the formulas layout to insert the selected data cells.
        /// </summary>
        /// <param name="rowDataValue">The row data value information.</param>
        private void BuildFormulasLayout(RowDataValue rowDataValue)
        {
            // A formula is copied as formula text unless the cell is Overridden. In that case the
            // value is copied instead, with null becoming an empty string. Without a formula, a
            // null or empty value is written as a single space, so such a cell still contributes
            // one character. Example: Formula "=A1+1" not overridden gives "=A1+1"; overridden
            // with Value 5 it gives "5".
            if (string.IsNullOrEmpty(rowDataValue.Formula) == false)
            {
                _selectedData.Append(rowDataValue.Overridden ? rowDataValue.Value == null ? string.Empty : rowDataValue.Value.ToString() : rowDataValue.Formula);
            }
            else if (rowDataValue.Value != null)
            {
                if (string.IsNullOrEmpty(rowDataValue.Value.ToString()))
                {
                    _selectedData.Append(" ");
                }
                else
                {
                    _selectedData.Append(rowDataValue.Value);
                }
            }
            else
            {
                _selectedData.Append(" ");
            }
        }

        /// <summary>
        /// Clears the selection made on the nav pane containing the data grid cells.
        /// </summary>
        private void ClearSelection()
        {
            // Marks the grid busy for the duration of the clear. The flag is reset at the end.
            if (_isBusy == false)
            {
                _isBusy = true;
            }

            _selectedData.Length = 0;
            _multipleSelectionData.Clear();
            // The handler is detached while cells are deselected below. Setting IsSelected raises
            // SelectedCellsChanged, and the handler would otherwise run in the middle of this loop
            // and could call back into ClearSelection. It is reattached at the end.
            this.SelectedCellsChanged -= NavPaneDataGrid_SelectedCellsChanged;

            for (int i = 0; i < _selectedDataGridCells.Count; i++)
            {
                _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty, false);
                _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty, false);
                _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty, false);
                _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty, false);
                _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsMouseOverSelectionBorderProperty, false);
                _selectedDataGridCells[i].SetValue(DataGridCellExtension.IsMouseOverSelectionBorderProperty, false);
                _selectedDataGridCells[i].IsSelected = false;

                TrimmedTextBlock trimmedTextBlock = _selectedDataGridCells[i].GetVisualChild<TrimmedTextBlock>();
                if (trimmedTextBlock != null && trimmedTextBlock.ContextMenu != null)
                {
                    trimmedTextBlock.ContextMenu.Visibility = Visibility.Visible;
                }

                // Cells are refreshed only in refresh mode.
                if (this._isInRefreshMode)
                {
                    _selectedDataGridCells[i].Refresh();
                }
            }

            _selectedDataGridCells.Clear();
            this.SelectedCellsChanged += NavPaneDataGrid_SelectedCellsChanged;
            _isBusy = false;
            _hasSelectedCells = false;
        }

        /// <summary>
        /// Gets the specified cell from the data grid.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <param name="column">The column index.</param>
        /// <param name="rowContainer">The row container of the data grid cell.</param>
        /// <returns>The cell that is located at the specified indices or null if the cell is not found.</returns>
        private DataGridCell GetCell(int row, int column, out DataGridRow rowContainer)
        {
            // Any failure, including an out-of-range row or column index, returns null with
            // rowContainer set to null.
            try
            {
                rowContainer = this.GetRow(row);

                if (rowContainer != null)
                {
                    DataGridCellsPresenter presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                    // The column index picks the cell container by its position within the row's
                    // cells presenter.
                    DataGridCell result = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);

                    // Try to generate it
                    if (result == null)
                    {
                        // Cell containers may be virtualized. Scrolling the row and column into
                        // view is an attempt to realize the cell, and the result can still be
                        // null.
                        this.ScrollIntoView(rowContainer, this.Columns[column]);
                        result = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                    }

                    return result;
                }

                return null;
            }
            catch
            {
                rowContainer = null;
                return null;
            }
        }

        /// <summary>
        /// Gets the row at the specified index.
        /// </summary>
        /// <param name="index">The row index.</param>
        /// <returns>The row container at the specified index in the data grid.</returns>
        private DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(index);

            // Try to generate it
            if (row == null)
            {
                // Items[index] throws for an index outside the items. GetCell catches this and
                // returns a null cell and a null row container.
                this.ScrollIntoView(this.Items[index]);
                row = (DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return row;
        }

        /// <summary>
        /// Gets the specified cell only if its row and cell containers are already realized.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <param name="column">The column index.</param>
        /// <param name="rowContainer">The row container of the data grid cell.</param>
        /// <returns>The realized cell or null.</returns>
        private DataGridCell GetRealizedCell(int row, int column, out DataGridRow rowContainer)
        {
            rowContainer = (DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(row);
            if (rowContainer == null)
            {
                return null;
            }

            DataGridCellsPresenter presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
            return presenter == null ? null : (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }

        /// <summary>
        /// Reselect the rows and cells after refresh.
        /// </summary>
        private void Reselect()
        {
            if (_multipleSelectionData.Count == 0)
            {
                return;
            }

            // Detached for the same reason as in ClearSelection. Setting IsSelected on each
            // tracked cell would raise SelectedCellsChanged, and a pending right-click flag would
            // then clear the selection being restored.
            this.SelectedCellsChanged -= NavPaneDataGrid_SelectedCellsChanged;
            DataGridCell cell = null;
            DataGridRow rowContainer = null;
            double rowHeight = 0;

            for (int i = 0; i < _multipleSelectionData.Count; i++)
            {
                cell = this.GetRealizedCell(_multipleSelectionData[i].RowIndex, _multipleSelectionData[i].ColumnIndex, out rowContainer);

                if (rowContainer != null)
                {
                    rowHeight = rowContainer.ActualHeight;
                }

                if (cell != null)
                {
                    cell.IsSelected = true;
                    cell.SetValue(DataGridCellExtension.IsLeftBorderOnSelectionProperty, _multipleSelectionData[i].LeftBorderSelection);
                    cell.SetValue(DataGridCellExtension.IsTopBorderOnSelectionProperty, _multipleSelectionData[i].TopBorderSelection);
                    cell.SetValue(DataGridCellExtension.IsRightBorderOnSelectionProperty, _multipleSelectionData[i].RightBorderSelection);
                    cell.SetValue(DataGridCellExtension.IsBottomBorderOnSelectionProperty, _multipleSelectionData[i].BottomBorderSelection);
                }

                if (rowContainer != null)
                {
                    rowContainer.Height = rowHeight;
                }
            }

            this.SelectedCellsChanged += NavPaneDataGrid_SelectedCellsChanged;
            _hasSelectedCells = true;
        }

        #region Properties

        /// <summary>
        /// Gets the selected data to copy.
        /// </summary>
        public string SelectedData
        {
            // Text from the last border pass: cells separated by tabs, rows separated by CRLF.
            get { return _selectedData.ToString(); }
        }

        /// <summary>
        /// Gets or sets whether this data grid is in refresh mode.
        /// </summary>
        public bool IsInRefreshMode
        {
            get { return _isInRefreshMode; }
            set { _isInRefreshMode = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the nav pane data grid is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the nav pane data grid is in a single cell
        /// drag and drop operation.
        /// </summary>
        public bool IsInSingleCellDragAndDrop
        {
            get { return _isInSingleCellDragAndDrop; }
            set { _isInSingleCellDragAndDrop = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has selected items.
        /// </summary>
        public bool HasSelectedItems
        {
            // This reflects the grid's own SelectedCells, whereas HasSelectedCells reflects
            // whether custom borders were applied. The two can differ, for example while refresh
            // mode is restoring a tracked selection.
            get { return this.SelectedCells != null && this.SelectedCells.Count > 0; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is editable.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                // The guard keeps exactly one left-button-up handler attached. Without it, setting
                // true twice would subscribe the preview handler twice. Editable grids use the
                // tunneling PreviewMouseLeftButtonUp, which runs before the bubbling
                // MouseLeftButtonUp reaches this control.
                if (_isEditable != value)
                {
                    if (value == true)
                    {
                        this.MouseLeftButtonUp -= new MouseButtonEventHandler(NavPaneDataGrid_MouseLeftButtonUp);
                        this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(NavPaneDataGrid_PreviewMouseLeftButtonUp);
                    }
                    else
                    {
                        this.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(NavPaneDataGrid_PreviewMouseLeftButtonUp);
                        this.MouseLeftButtonUp += new MouseButtonEventHandler(NavPaneDataGrid_MouseLeftButtonUp);
                    }

                    _isEditable = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the nave pane had selected cells.
        /// </summary>
        public bool HasSelectedCells
        {
            get { return _hasSelectedCells; }
        }

        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.SelectedCellsChanged -= this.NavPaneDataGrid_SelectedCellsChanged;
            this.PreviewMouseLeftButtonDown -= NavPaneDataGrid_PreviewMouseLeftButtonDown;
            this.PreviewMouseRightButtonDown -= NavPaneDataGrid_PreviewMouseRightButtonDown;
            this.MouseRightButtonUp -= NavPaneDataGrid_MouseRightButtonUp;
            // Only one of the two left-button-up handlers is attached at a time, chosen by
            // _isEditable, so only that one is removed.
            if (_isEditable == true)
            {
                this.PreviewMouseLeftButtonUp -= NavPaneDataGrid_PreviewMouseLeftButtonUp;
            }
            else
            {
                this.MouseLeftButtonUp -= NavPaneDataGrid_MouseLeftButtonUp;
            }
            this.LayoutUpdated -= NavPaneDataGrid_LayoutUpdated;
            this.KeyUp -= new KeyEventHandler(NavPaneDataGrid_KeyUp);
            if (_multipleSelectionData != null)
            {
                _multipleSelectionData.Clear();
            }
            if (_selectedDataGridCells != null)
            {
                _selectedDataGridCells.Clear();
            }
        }

        #endregion IDisposable Members
    }
}
