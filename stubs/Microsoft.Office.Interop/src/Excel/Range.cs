// Stands in for Office's interop assembly (Microsoft.Office.Interop.Excel): Excel is a host these machines lack.
// A rectangle of cells on an in-memory sheet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        internal readonly Worksheet Sheet;
        /// <summary>0-based, inclusive corners.</summary>
        internal readonly int Row, Col, Row2, Col2;

        internal Range(Worksheet sheet, int row, int col, int row2, int col2)
        {
            Sheet = sheet;
            Row = Math.Min(row, row2); Col = Math.Min(col, col2);
            Row2 = Math.Max(row, row2); Col2 = Math.Max(col, col2);
        }

        public object Value2 => Read(c => c?.Value);

        public object Formula
        {
            get => Read(c => c?.FormulaText ?? "");
            set => Write(value);
        }

        public object FormulaArray
        {
            get => Sheet.Peek(Row, Col)?.FormulaText ?? "";
            set
            {
                foreach (var cell in CellsToWrite())
                {
                    cell.Input(value as string);
                    if (cell.Formula != null) cell.Array = this;
                }
            }
        }

        public object HasArray => Sheet.Peek(Row, Col)?.Array != null;
        public object HasFormula => Sheet.Peek(Row, Col)?.Formula != null;

        public object NumberFormat
        {
            get => Sheet.Peek(Row, Col)?.NumberFormat ?? "General";
            set { foreach (var cell in CellsToWrite()) cell.NumberFormat = Convert.ToString(value); }
        }

        /// <summary>The top-left cell's value as text (number formats are not applied).</summary>
        public object Text => Convert.ToString(Sheet.Peek(Row, Col)?.Value, CultureInfo.CurrentCulture) ?? "";

        /// <summary>Searches the cells' formulas (or constants) like Excel: from after the After cell (by default the
        /// top-left one) by rows, wrapping around; the search settings are kept for FindNext and FindPrevious.</summary>
        public Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt,
            [Optional] object SearchOrder, [Optional] object SearchDirection, [Optional] object MatchCase,
            [Optional] object MatchByte, [Optional] object SearchFormat)
        {
            Sheet.Parent.App.LastFind = ApplicationClass.Pattern(Convert.ToString(What), (LookAt is Enum || LookAt is int) && Convert.ToInt32(LookAt) != (int)XlLookAt.xlPart);
            return FindFrom(After as Range, SearchDirection is Enum && Convert.ToInt32(SearchDirection) == 2 ? -1 : 1);
        }

        public Range FindNext([Optional] object After) => FindFrom(After as Range, 1);

        public Range FindPrevious([Optional] object After) => FindFrom(After as Range, -1);

        public string get_AddressLocal([Optional] object RowAbsolute, [Optional] object ColumnAbsolute,
            [Optional] object ReferenceStyle, [Optional] object External, [Optional] object RelativeTo)
        {
            bool rowAbs = !(RowAbsolute is bool r) || r, colAbs = !(ColumnAbsolute is bool c) || c;
            string address = ApplicationClass.CellName(Row, Col, rowAbs, colAbs);
            if (Row2 != Row || Col2 != Col) address += ":" + ApplicationClass.CellName(Row2, Col2, rowAbs, colAbs);
            return External is bool e && e ? ApplicationClass.Qualify("[" + Sheet.Parent.Name + "]" + Sheet.Name) + address : address;
        }

        internal bool Contains(int row, int col) => row >= Row && row <= Row2 && col >= Col && col <= Col2;

        /// <summary>One value for a single cell, else a 1-based rows x columns array, as Excel hands a range over COM.</summary>
        internal object Read(Func<Cell, object> read)
        {
            if (Row == Row2 && Col == Col2) return read(Sheet.Peek(Row, Col));
            var block = (object[,])System.Array.CreateInstance(typeof(object), new[] { Row2 - Row + 1, Col2 - Col + 1 }, new[] { 1, 1 });
            for (int r = Row; r <= Row2; r++)
                for (int c = Col; c <= Col2; c++)
                    block[r - Row + 1, c - Col + 1] = read(Sheet.Peek(r, c));
            return block;
        }

        /// <summary>Writes one value into every cell, or a 2-D array cell by cell from the top-left corner.</summary>
        internal void Write(object data)
        {
            Sheet.Parent.Saved = false;
            if (data is System.Array a && a.Rank == 2)
            {
                for (int r = 0; r < a.GetLength(0); r++)
                    for (int c = 0; c < a.GetLength(1); c++)
                        Sheet.Cell(Row + r, Col + c).Input(a.GetValue(a.GetLowerBound(0) + r, a.GetLowerBound(1) + c));
            }
            else
            {
                foreach (var cell in CellsToWrite()) cell.Input(data);
            }
        }

        /// <summary>The range's cells, created as needed; on whole rows or columns only the cells already in use.</summary>
        internal IEnumerable<Cell> CellsToWrite()
        {
            Sheet.Parent.Saved = false;
            if ((long)(Row2 - Row + 1) * (Col2 - Col + 1) > 1000000)
                return Sheet.Cells.Where(kv => Contains(kv.Key.row, kv.Key.col)).Select(kv => kv.Value).ToList();
            var cells = new List<Cell>();
            for (int r = Row; r <= Row2; r++)
                for (int c = Col; c <= Col2; c++)
                    cells.Add(Sheet.Cell(r, c));
            return cells;
        }

        private Range FindFrom(Range after, int direction)
        {
            var pattern = Sheet.Parent.App.LastFind;
            if (pattern == null) return null;
            var hits = Sheet.Cells.Where(kv => Contains(kv.Key.row, kv.Key.col) && !kv.Value.IsEmpty && pattern.IsMatch(kv.Value.FormulaText))
                .Select(kv => kv.Key).OrderBy(k => k.row).ThenBy(k => k.col).ToList();
            if (hits.Count == 0) return null;
            var from = after ?? this;
            Func<(int row, int col), int> order = k => k.row != from.Row ? k.row.CompareTo(from.Row) : k.col.CompareTo(from.Col);
            int i = direction > 0 ? hits.FindIndex(k => order(k) > 0) : hits.FindLastIndex(k => order(k) < 0);
            var hit = hits[i >= 0 ? i : direction > 0 ? 0 : hits.Count - 1];
            return new Range(Sheet, hit.row, hit.col, hit.row, hit.col);
        }
    }
}
