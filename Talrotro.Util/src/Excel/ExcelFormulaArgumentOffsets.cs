/*
 * Turns a formula's arguments into the cell offsets they cover. The formula is parsed, each
 * argument that reads as an address is expanded cell by cell, and any other argument is skipped.
 */
using Talrotro.Util.Report;
using System;
using System.Collections.Generic;

namespace Talrotro.Util.Excel
{
    /// <summary>
    /// Offsets to extract the arguments from the formula
    /// </summary>
    public class ExcelFormulaArgumentOffsets : IFormulaArgumentOffsets
    {
        /// <summary>
        /// Reused and cleared by every call, so one instance must not serve two calls at once;
        /// callers get a new array each time.
        /// </summary>
        private readonly List<Offset> offsets = null;

        public ExcelFormulaArgumentOffsets()
        {
            offsets = new List<Offset>();
        }

        public Offset[] Offsets(string formula)
        {
            offsets.Clear();

            var excelFormula = new ExcelFormula(formula, true);

            if (excelFormula.Name != null)
            {
                foreach (string param in excelFormula.Params)
                {
                    try {
                        var address = new ExcelAddress(param, false);
                        if( address.RowNum == 0 && address.Row2Num == int.MaxValue || address.ColumnNum == 0 && address.Column2Num == int.MaxValue) { // In case someone refers to a whole row or column (not single cell or rectangle)
                            continue;
                        }
                        // Expansion is row by row: rows 1 to 2 and columns 3 to 4 give (3,1),
                        // (4,1), (3,2), (4,2), since Offset takes the column first.
                        for (var r = address.RowNum; r <= address.Row2Num; ++ r ) {
                            for (var c = address.ColumnNum; c <= address.Column2Num; ++ c ) {
                                offsets.Add( new Offset( c, r ) );
                            }
                        }
                    }
                    catch(ArgumentException)    {}
                    catch(FormatException)      {}
                }
            }

            return offsets.ToArray();
        }

    }
}
