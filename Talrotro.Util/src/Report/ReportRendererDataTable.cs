/*
 * Writes report layout values into a single DataTable, adding columns and rows when a block lands
 * beyond the table's current size. Sheet switches are ignored, so every block goes to the same
 * table; formatting and range naming are not supported. Cells hold strings only.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Talrotro.Util.Report
{
    
    /// <summary>
    /// Saves report layout to a DataTable
    /// 
    /// Supports one Sheet only
    /// </summary>
    public class ReportRendererDataTable : IReportRenderer
    {
        private readonly DataTable _dataTable;
        /// <summary>
        /// Optional column names by position; when null, new columns get the default names the
        /// DataTable assigns.
        /// </summary>
        private readonly string[]  _columnHeaderNames;

        public ReportRendererDataTable(DataTable dataTable, string[] columnHeaderNames)
        {
            _dataTable         = dataTable;
            _columnHeaderNames = columnHeaderNames;
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format) 
        {
            throw new NotSupportedException();                
        }

        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each block i goes to the address plus its top-left offset, with ColumnNum and RowNum
        /// used directly as zero-based table indexes.
        /// </summary>
        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            for (int i = 0; i < reportLayout.Count; i++)
            {
                IReportData data      = reportLayout.Values(i);
                Offset      layoutPos = reportLayout.TopLeft(i);

                int startColumn   = address.ColumnNum + layoutPos.col;
                int startRow      = address.RowNum    + layoutPos.row;

                // adjust columns
                int columns = _dataTable.Columns.Count;
                // Example: address column 2, block offset 1 and 3 data columns give startColumn 3
                // and a need for 6 columns, so a table with 4 gets 2 new ones.
                int newColumns = (data.Columns + startColumn) - columns;

                if ( newColumns > 0 ) 
                {
                    DataColumn[] columnsToAdd = new DataColumn[newColumns];
                    for( int newCBase = 0 ; newCBase < newColumns ; newCBase ++ ) 
                    {
                        // A new column at position p takes _columnHeaderNames[p] when that name
                        // exists and no column has it yet; otherwise the DataTable names it.
                        if (_columnHeaderNames != null && columns < _columnHeaderNames.Length &&
                            _dataTable.Columns[_columnHeaderNames[columns]] == null)
                        {
                            columnsToAdd[newCBase] = new DataColumn(_columnHeaderNames[columns]);
                        }
                        else
                        {
                            columnsToAdd[newCBase] = new DataColumn();
                        }

                        columns++;
                    }
                    _dataTable.Columns.AddRange( columnsToAdd );
                }

                // adjust rows
                int newRows = 0;
                // Appends empty rows until the table has startRow plus data.Rows rows.
                for( int rb = _dataTable.Rows.Count ; rb < data.Rows + startRow ; rb ++ ) 
                {
                    DataRow newRow = _dataTable.NewRow();
                    _dataTable.Rows.Add( newRow );
                    newRows ++ ;
                }

                for( int r = 0 ; r < data.Rows ; r ++ ) 
                {                    
                    int rA = startRow + r;
                    for( int c = 0 ; c < data.Columns ; c ++ ) 
                    {
                        int cA = startColumn + c;
                        object o = data[c,r];
                        // Any value that is not a string, null included, is written as an empty
                        // string.
                        string s = o as string;
                        if (s == null)
                        {
                            s = string.Empty;
                        }
                        _dataTable.Rows[rA][cA] = s;                        
                    }                    
                }

            }
        }

        /// <summary>
        /// Because the switch is ignored, later blocks overwrite or extend the same table.
        /// </summary>
        public void GotoNewSheet(string name, bool createNewBook)
        {
            // discard on purpose            
        }

        public void NameCurrentSheetRange(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only grows the table: columns are added up to col and rows up to row, and a table that
        /// is already that large is left as it is.
        /// </summary>
        public void MinSize(int col, int row)
        {
            int columns = _dataTable.Columns.Count;
            int newColumns = col - columns;
            if ( newColumns > 0 ) 
            {
                DataColumn[] columnsToAdd = new DataColumn[newColumns];
                for( int newCBase = 0 ; newCBase < newColumns ; newCBase ++ ) 
                {
                    columnsToAdd[newCBase] = new DataColumn();
                }
                _dataTable.Columns.AddRange( columnsToAdd );
            }

            int rows = _dataTable.Rows.Count;
            for( int r = 0 ; r < row - rows ; r ++ ) 
            {
                _dataTable.Rows.Add( _dataTable.NewRow() );
            }
        }
    }
}
