/*
 * A two-dimensional grid of child blocks indexed [gridColumn, gridRow]. Each grid column is as
 * wide as its widest child, and each grid row is as tall as its tallest child. The totals are the
 * sums of these widths and heights. Columns and Rows fill the width and height arrays on their
 * first read. Each public accessor reads them in its bounds check before CalcChildCordinate uses
 * the arrays. A global cell is mapped to a grid cell and a local position, then forwarded to that
 * child; a missing child answers empty, null or false.
 */
using Talrotro.Util.Report;
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Talrotro.ExpressData
{
    public class ReportDataGrid<T> : IReportDataExpressData
    {
        /// <summary>
        /// The first index is the grid column and the second is the grid row; entries may be null.
        /// </summary>
        private IReportDataExpressData[,] _children;
        private int[] _localRows;
        private int[] _localColumns;
        private int _columns = -1;
        private int _rows = -1;

        public ReportDataGrid(XPathNavigator pane, DictionaryView<T> views)
        {
            _children = UtilReportData<T>.Xml2IReportDataGrid(pane, views);
            // These arrays hold zeros until Rows and Columns are first read; GetLength(1) counts
            // grid rows and GetLength(0) counts grid columns.
            _localRows = new int[_children.GetLength(1)];
            _localColumns = new int[_children.GetLength(0)];
        }

        public int Columns
        {
            get
            {
                if (_columns < 0)
                {
                    _columns = 0;
                    for (int column = 0; column < _children.GetLength(0); ++column)
                    {
                        int maxColumnOfRows = 0;
                        for (int row = 0; row < _children.GetLength(1); ++row)
                        {
                            // A null child counts as 0 wide. A grid column holding children 2 and
                            // 4 wide gets width 4, and the widths of all grid columns add up to
                            // Columns.
                            maxColumnOfRows = Math.Max(maxColumnOfRows, (null == _children[column, row]) ? 0 : _children[column, row].Columns);
                        }
                        _localColumns[column] = maxColumnOfRows;
                        _columns += maxColumnOfRows; // (max local columns across all local rows
                    }
                }
                return _columns;
            }
        }
        
        public int Rows
        {
            get
            {
                if (_rows < 0)
                {
                    _rows = 0;
                    for (int row = 0; row < _children.GetLength(1); ++row)
                    {
                        int maxRows = 0;
                        for (int column = 0; column < _children.GetLength(0); ++column)
                        {
                            // Heights work the same way: a grid row holding children 1 and 3 tall
                            // gets height 3.
                            maxRows = Math.Max(maxRows, (null == _children[column, row]) ? 0 : _children[column, row].Rows);
                        }
                        _localRows[row] = maxRows;        
                        _rows += maxRows; //(max local rows across all local columns)
                    }
                }
                return _rows;
            }
        }

        public object this[int column, int row]
        {
            get
            {
                // If column is in range, Rows is evaluated too, so both arrays are filled by the
                // time CalcChildCordinate runs.
                if (column >= Columns || row >= Rows) return string.Empty;
                int gridRow;
                int gridCol;
                CalcChildCordinate(ref column, ref row, out gridRow, out gridCol);

                // A child narrower or shorter than its grid cell can receive a local position
                // outside its own size, and that child decides what to return there.
                IReportDataExpressData child = _children[gridCol, gridRow];
                if (null != child)
                {
                    return child[column, row];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a global cell into a grid cell plus a position local to that child. Example: row
        /// heights 3 and 2, row 4 gives gridRow 1 and local row 1. Callers answer empty past
        /// the grid's edge.
        /// </summary>
        void CalcChildCordinate(ref int column, ref int row, out int gridRow, out int gridCol)
        {
            gridRow = 0;
            gridCol = 0;
            for (int index = 0; index < _localRows.Length; ++index)
            {
                int rowHeight = _localRows[index];
                if (row < rowHeight)
                {
                    gridRow = index;
                    break;
                }
                row -= rowHeight;
            }

            // Example: column widths 2 and 3 with column 3 give gridCol 1 and local column 1.
            for (int index = 0; index < _localColumns.Length; ++index)
            {
                int columnWidth = _localColumns[index];
                if (column < columnWidth)
                {
                    gridCol = index;
                    return;
                }
                column -= columnWidth;
            }
        }

        public string GetDisplayParameter(int column, int row)
        {
            // This uses the same bounds check and mapping as the indexer, but returns null where
            // the indexer returns empty.
            if (column >= Columns || row >= Rows) return null;
            int gridRow;
            int gridCol;
            CalcChildCordinate(ref column, ref row, out gridRow, out gridCol);

            IReportDataExpressData child = _children[gridCol, gridRow];
            if (null != child)
            {
                return child.GetDisplayParameter(column, row);
            }
            return null;
        }

        public bool GetUseParameterRefList(int column, int row, System.Collections.Generic.List<RelativeToBaseAddress> modelRefs)
        {
            if (column >= Columns || row >= Rows) return false;
            int gridRow;
            int gridCol;
            CalcChildCordinate(ref column, ref row, out gridRow, out gridCol);

            IReportDataExpressData child = _children[gridCol, gridRow];
            if (null != child)
            {
                return child.GetUseParameterRefList(column, row, modelRefs);
            }
            return false;
        }
    }
}
