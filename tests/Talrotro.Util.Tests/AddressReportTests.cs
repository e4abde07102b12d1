/*
 * Tests ExcelAddress parsing, printing and arithmetic, then the report pipeline that builds on it.
 * Reference resolvers shift offsets by an origin, and ExcelMaxRangeCalculator picks sheet limits
 * from a version string. IReportData decorators reshape a cell grid, IReportLayout wrappers place
 * grids at offsets, and two renderers write them out, one into a DataTable and one into a WinForms
 * preview grid. Literal object[,] arrays are written [row, column], while IReportData indexers,
 * Offset and the Values grids take column first, then row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Talrotro.Util.Excel;
using Talrotro.Util.Report;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Address maths, composing report data and layouts, rendering into a table and a preview grid.
    public class AddressReportTests
    {
        [Fact]
        public void ExcelAddress_ParsesPrintsAndMoves()
        {
            // Column and row numbers are zero-based: B3:D5 gives column 1, row 2, column 3, row 4.
            // ToString prints absolute upper-case references by default, and the RC form is
            // one-based.
            var a = new ExcelAddress("'My Sheet'!$b$3:D5");
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { a.ColumnNum, a.RowNum, a.Column2Num, a.Row2Num });
            Assert.Equal("'My Sheet'!$B$3:$D$5", a.ToString());
            Assert.Equal("'My Sheet'!B3:D5", a.ToString(false, false));
            Assert.Equal("R3C2:R5C4", a.ToRCStringEx());
            // OffsetBy(1, 2) moves one column and two rows (B3:D5 to C5:E7). ExpandBy grows only
            // the far corner (D5 to E6). Resize(1, 1) keeps the top-left cell.
            Assert.Equal("'My Sheet'!$C$5:$E$7", a.OffsetBy(1, 2).ToString());
            Assert.Equal("'My Sheet'!$B$3:$E$6", a.ExpandBy(1, 1).ToString());
            Assert.Equal("'My Sheet'!$B$3", a.Resize(1, 1).ToString());
            // A workbook-qualified sheet is printed in quotes. A whole-column range has Row2Num of
            // int.MaxValue.
            Assert.Equal("'[Book1.xlsx]Sheet1'!$A$1", new ExcelAddress("[Book1.xlsx]Sheet1!A1").ToString());
            Assert.Equal("$A:$C", new ExcelAddress("A:C").ToString());
            Assert.Equal(int.MaxValue, new ExcelAddress("A:C").Row2Num);
            // GetOffsetFrom gives (column, row) from the other address, here (1, 2) from A1 to B3.
            // It gives null when the sheets differ.
            Assert.Equal(new Offset(1, 2), new ExcelAddress("S!B3").GetOffsetFrom(new ExcelAddress("S!A1")));
            Assert.Null(new ExcelAddress("S!B3").GetOffsetFrom(new ExcelAddress("T!A1")));
            Assert.True(new ExcelAddress("A1:B2").Intersects(new ExcelAddress("B2:C3")));
            Assert.False(new ExcelAddress("A1:B2").Intersects(new ExcelAddress("C1:D2")));
            // Column letters form a bijective base-26 count from zero: 25 is Z, 26 is AA, 701 is
            // ZZ and 702 is AAA.
            Assert.Equal(new[] { "A", "Z", "AA", "ZZ", "AAA" }, Array.ConvertAll(new[] { 0, 25, 26, 701, 702 }, ExcelAddress.ColNumToDisplay));
            Assert.Equal(new[] { 0, 27, 701, 702 }, Array.ConvertAll(new[] { "A", "AB", "ZZ", "AAA" }, ExcelAddress.DisplayColToNum));
        }

        [Fact]
        public void ExcelAddress_RejectsBadAddressesAndMoves()
        {
            // Reversed corners throw ArgumentException and malformed text throws FormatException,
            // while TryParse reports false instead. Moving left of column A and resizing to zero
            // both throw.
            Assert.Throws<ArgumentException>(() => new ExcelAddress("B3:A1"));
            Assert.Throws<FormatException>(() => new ExcelAddress("1A"));
            ExcelAddress parsed;
            Assert.False(ExcelAddress.TryParse("C1:A1", out parsed));
            Assert.Throws<InvalidOperationException>(() => new ExcelAddress("A1").OffsetBy(-1, 0));
            Assert.Throws<ArgumentException>(() => new ExcelAddress("B2").Resize(0, 1));
            // The format check accepts up to column XFD and row 1048576, and rejects XFE and
            // four-letter columns.
            Assert.True(ExcelAddress.IsAddressFormatValid("'My Sheet'!$XFD$1048576"));
            Assert.False(ExcelAddress.IsAddressFormatValid("XFE1"));
            Assert.True(ExcelAddress.IsAddressFormatValid("Z9"));
            Assert.False(ExcelAddress.IsAddressFormatValid("AAAA1"));
        }

        /// <summary>
        /// Resolves offsets from A1, so the test can read exactly what ReferenceResolverOffset
        /// passes down as an address.
        /// </summary>
        private class OffsetResolver : IReferenceResolver
        {
            public string Resolve(Offset o, bool rowAbs, bool colAbs) => new ExcelAddress("A1").OffsetBy(o.col, o.row).ToString(rowAbs, colAbs);

            public string ResolveRange(Offset o1, Offset o2, bool rowAbs, bool colAbs) => Resolve(o1, rowAbs, colAbs) + ":" + Resolve(o2, rowAbs, colAbs);
        }

        [Fact]
        public void ReferenceResolverOffset_ShiftsByOriginAndMaxRangeFollowsVersion()
        {
            var resolver = new ReferenceResolverOffset(new OffsetResolver(), new Offset(1, 2));
            // The origin (1, 2) is added first: offset (0, 0) becomes B3. With only the column
            // absolute, that prints "$B3", and the range (1, 1)..(2, 3) becomes C4:D6.
            Assert.Equal("$B3", resolver.Resolve(new Offset(0, 0), false, true));
            Assert.Equal("C4:D6", resolver.ResolveRange(new Offset(1, 1), new Offset(2, 3), false, false));

            // Version 16.0 gives 1048576 rows by 16384 columns and 11.0 gives 65536 by 256.
            // "14,0", written with a comma, still gives the larger grid.
            var xl2016 = new ExcelMaxRangeCalculator("16.0");
            var xl2003 = new ExcelMaxRangeCalculator("11.0");
            Assert.Equal(new[] { 1048576, 16384, 65536, 256 }, new[] { xl2016.MaxNumRows, xl2016.MaxNumColumns, xl2003.MaxNumRows, xl2003.MaxNumColumns });
            Assert.Equal(1048576, new ExcelMaxRangeCalculator("14,0").MaxNumRows);
        }

        /// <summary>
        /// A header row and two data rows. The null and DBNull cells exercise the null-handling
        /// decorators.
        /// </summary>
        private static readonly object[,] Quotes =
        {
            { "Ticker", "Px", "Chg", "Alt" },
            { "IBM", "=BDP(\"IBM US Equity\",\"PX_LAST\")", null, "n/a" },
            { "MSFT", "2.5", DBNull.Value, "7" },
        };

        [Fact]
        public void ReportData_DecoratorsComposeOverASource()
        {
            // The row subset from 1 drops the header. The chain then keeps columns 0, 2 and 3,
            // turns nulls into "#N/A" and types values under the invariant culture. The null and
            // DBNull Chg cells both print "#N/A", "n/a" stays text and "7" becomes "7.00".
            IReportData body = new ReportDataRowSubset(new ReportDataAdaptor(Quotes), 1);
            IReportData cells = new ReportDataStronglyTyped(
                new ReportDataNullValue(new ReportDataSelectedColumns(body, new[] { 0, 2, 3 }), "#N/A"), CultureInfo.InvariantCulture);
            Assert.Equal(new object[,] { { "IBM", "#N/A", "n/a" }, { "MSFT", "#N/A", "7.00" } }, ReportDataAdaptor.ToArray(cells));

            // Over the Px and Chg columns, a cell in column 1 for which the predicate holds takes
            // column 0's value. The first row's null Chg gets the Px formula, while the second
            // row's DBNull fails `v == null` and stays.
            IReportData fallback = new ReportDataColumnFallback(new ReportDataColumnSubset(body, 1, 2), v => v == null, 1, 0);
            Assert.Equal(new object[,] { { "=BDP(\"IBM US Equity\",\"PX_LAST\")", "=BDP(\"IBM US Equity\",\"PX_LAST\")" }, { "2.5", DBNull.Value } },
                ReportDataAdaptor.ToArray(fallback));

            // The ticker column (two rows) is turned into one row, padded to three cells with "-",
            // and its first cell is replaced by "X".
            IReportData shaped = new ReportDataSubstitute(new ReportDataFillExtra(new ReportDataInverted(new ReportDataColumnSubset(body, 0, 0)), 3, 1, "-"), 0, 0, "X");
            Assert.Equal(new object[,] { { "X", "MSFT", "-" } }, ReportDataAdaptor.ToArray(shaped));

            var table = new DataTable();
            table.Columns.Add("a");
            table.Columns.Add("b", typeof(DateTime));
            table.Rows.Add("x", new DateTime(2020, 1, 2));
            table.Rows.Add("y", new DateTime(2020, 1, 2, 13, 30, 0));
            // Cells are joined by ";" and rows by "|" into one cell, and a midnight date prints
            // without a time. A limit of 4 cuts the result to "x;01".
            Assert.Equal("x;01/02/2020|y;01/02/2020 13:30", new ReportDataAggregate(new ReportDataTable(table), CultureInfo.InvariantCulture, ";", "|", null)[0, 0]);
            Assert.Equal("x;01", new ReportDataAggregate(new ReportDataTable(table), CultureInfo.InvariantCulture, ";", "|", 4)[0, 0]);

            // Excel counts 29 Feb 1900, so dates before March move back a day, and dates before 1900 go as text.
            var early = new ReportDataNullValue(new ReportDataAdaptor(new object[,] { { new DateTime(1900, 2, 1), new DateTime(1899, 12, 31) } }), "");
            Assert.Equal(new DateTime(1900, 1, 31), early[0, 0]);
            Assert.IsType<string>(early[1, 0]);
        }

        [Fact]
        public void ReportLayouts_SegmentPrecedeAndTruncate()
        {
            var row = new ReportDataAdaptor(new object[,] { { "a", "b", "c", "d", "=SUM(A1:A3)" } });
            // Segment 1 starts at column 3, so TopLeft(1) is (3, 0). The last segment takes all
            // remaining cells, three here despite length 2. When fewer remain than its length, as
            // in the second layout, it is padded with ".".
            var segmented = new ReportLayoutSegmented(row, new[] { new Segment(0, 2), new Segment(3, 2) }, ".");
            Assert.Equal(new Offset(3, 0), segmented.TopLeft(1));
            Assert.Equal(new object[,] { { "a", "b" } }, ReportDataAdaptor.ToArray(segmented.Values(0)));
            Assert.Equal(new object[,] { { "c", "d", "=SUM(A1:A3)" } }, ReportDataAdaptor.ToArray(segmented.Values(1)));
            Assert.Equal(new object[,] { { "b", ".", "." } }, ReportDataAdaptor.ToArray(
                new ReportLayoutSegmented(new ReportDataColumnSubset(row, 0, 1), new[] { new Segment(0, 1), new Segment(2, 3) }, ".").Values(1)));

            // The preceder inserts its two-row grid at (0, 2) as layout 0, so segment 1 becomes
            // layout 2. The truncater empties formula arguments, "=SUM(A1:A3)" becoming "=SUM()",
            // and leaves "=A1" alone.
            IReportLayout layout = new ReportLayoutFormulaTruncater(
                new ReportLayoutPreceder(segmented, new ReportDataAdaptor(new object[,] { { "=A1" }, { "Title" } }), new Offset(0, 2)));
            Assert.Equal(new Offset(0, 2), layout.TopLeft(0));
            Assert.Equal("=A1", layout.Values(0)[0, 0]);
            Assert.Equal("=SUM()", layout.Values(2)[2, 0]);
            // LayoutBounds is the exclusive far corner: column 3 plus three cells gives 6, and row
            // 2 plus two header rows gives 4. Offsets and data must come in equal numbers.
            Assert.Equal(new Offset(6, 4), ReportLayoutAdaptor.LayoutBounds(layout));
            Assert.Throws<ArgumentException>(() => new ReportLayoutAdaptor(new Offset[2], new IReportData[1]));
        }

        [Fact]
        public void ReportRendererDataTable_GrowsTableAndWritesText()
        {
            var table = new DataTable();
            var renderer = new ReportRendererDataTable(table, new[] { "Ticker", "Px" });
            // Offset (1, 0) at A2 fills row 1 from column 1. The table grows to two rows and a
            // third, unnamed column, and cells never written stay DBNull.
            renderer.OnReportLayout(new ExcelAddress("A2"), new ReportLayoutAdaptor(new Offset(1, 0), new ReportDataAdaptor(new object[,] { { "IBM", 1.5 } })));
            // Changing sheet doesn't clear the table, so the next write at A1 lands in row 0 of
            // the same table.
            renderer.GotoNewSheet("ignored", false);
            renderer.OnReportLayout(new ExcelAddress("A1"), new ReportLayoutAdaptor(new ReportDataAdaptor(new object[,] { { "h" } })));

            Assert.Equal(new[] { 3, 2 }, new[] { table.Columns.Count, table.Rows.Count });
            Assert.Equal(new[] { "Ticker", "Px" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Equal(new object[] { "h", DBNull.Value, DBNull.Value }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { DBNull.Value, "IBM", "" }, table.Rows[1].ItemArray);
            Assert.Throws<NotSupportedException>(() => renderer.NameCurrentSheetRange("x"));
        }

        [Fact]
        public void PreviewRenderer_FillsAndShadesTheGrid()
        {
            using (var form = new Form { Width = 500, Height = 400 })
            {
                // The grid sits on a shown form, and Application.DoEvents runs pending window
                // messages before the grid is inspected.
                var grid = new DataGridView { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                var calls = 0;
                // The origin (1, 1) shifts content one row down and one column right, so A1 lands
                // in grid row 1, cell 1. The assertions show the callback running twice. Cells
                // written through light get LightGray, cells written through dark get the fixed
                // blue, and untouched cells keep no colour.
                PreviewRenderer.RenderTableIntoView(new Offset(1, 1), grid, (light, dark) =>
                {
                    calls++;
                    light.OnReportLayout(new ExcelAddress("A1"), new ReportLayoutAdaptor(new ReportDataAdaptor(new object[,] { { "Ticker", "Px" } })));
                    dark.OnReportLayout(new ExcelAddress("A2"), new ReportLayoutAdaptor(new ReportDataAdaptor(new object[,] { { "=BDP(\"IBM\",\"PX\")", "x" } })));
                });
                Application.DoEvents();

                Assert.Equal(2, calls);
                Assert.Equal(20, grid.ColumnCount);
                Assert.Equal("Ticker", grid.Rows[1].Cells[1].Value);
                Assert.Equal("=BDP(\"IBM\",\"PX\")", grid.Rows[2].Cells[1].Value);
                Assert.Equal(Color.LightGray, grid.Rows[1].Cells[2].Style.BackColor);
                Assert.Equal(Color.FromArgb(138, 191, 244), grid.Rows[2].Cells[2].Style.BackColor);
                Assert.Equal(Color.Empty, grid.Rows[0].Cells[0].Style.BackColor);
            }
        }
    }
}
