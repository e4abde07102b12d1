/*
 * Fills a DataMatrix from raw row and column lists so the grid and the converters can bind to it
 * through DataMatrixTable. OnDataLayout adds columns and rows to the matrix, stamps each
 * RowDataValue cell with its position, and puts a "Not Available" placeholder in place of missing
 * or empty data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Talrotro.Util;

namespace Talrotro.OfficeTools.WPF.Controls.Renderer
{
    public class DataMatrixRenderer : IDataRenderer
    {
        /// <summary>
        /// Kept for the renderer's whole life; OnDataLayout changes it in place and DataMatrixTable
        /// hands out this same object.
        /// </summary>
        private readonly DataMatrix _dataMatrix;

        public DataMatrixRenderer(DataMatrix dataMatrix)
        {
            _dataMatrix = dataMatrix;
        }

        /// <summary>
        /// When input is present it appends to the matrix's existing lists rather than replacing
        /// them, so a second call on the same renderer adds the columns and rows again. Any
        /// exception is logged and swallowed, and whatever was added before the failure stays in
        /// the matrix.
        /// </summary>
        public void OnDataLayout(List<object[]> rows, List<string> columns, bool hasBulkFields, bool hasSegments, CellTemplateType cellTemplateType)
        {
            try
            {
                // if we have null content, then we show a message indicating no data
                if (columns == null || rows == null)
                {
                    // Here the lists are replaced with one unnamed column and one text cell;
                    // DataToTitleColumnStyleConverter then sees a single column and returns 1.
                    _dataMatrix.Columns = new List<MatrixColumn> { new MatrixColumn { Name = string.Empty } };
                    _dataMatrix.Rows = new List<object[]> { new object[] { "Not Available" } };
                }
                else
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        _dataMatrix.Columns.Add(new MatrixColumn()
                        {
                            Name = columns[i],
                            CellTemplate = cellTemplateType
                        });
                    }

                    for (int r = 0; r < rows.Count; r++)
                    {
                        for (int c = 0; c < rows[r].Length; c++)
                        {
                            // Row and column indexes are written onto the cell objects themselves;
                            // DataToTextAlignmentConverter reads ColumnIndex to left-align column
                            // 0.
                            if (rows[r][c] is RowDataValue)
                            {
                                ((RowDataValue)rows[r][c]).RowIndex = r;
                                ((RowDataValue)rows[r][c]).ColumnIndex = c;
                            }
                        }
                        _dataMatrix.Rows.Add(rows[r]);
                    }

                    // Check if the data matrix is empty (a single empty cell)
                    if (_dataMatrix.Rows.Count == 1 && _dataMatrix.Rows[0].Length == 1 && _dataMatrix.Rows[0][0] != null)
                    {
                        if (_dataMatrix.Rows[0][0].ToString() == string.Empty)
                        {
                            _dataMatrix.Rows[0][0] = "Not Available";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerFacade.SafeWrite(TraceLevel.Error, "Failed to Renderer data\r\n", ex);
            }
        }

        public DataMatrix DataMatrixTable
        {
            get { return _dataMatrix; }
        }
    }


}
