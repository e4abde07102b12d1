/*
 * Runs the Excel report renderers, readers, formula finders and state savers against an
 * application object that NewExcel creates fresh for each test. Each rendering test builds a
 * layout from a two-dimensional object array with Layout, sends it through a renderer's
 * OnReportLayout at an ExcelAddress, then checks values, formulas, formats, names, outline levels
 * or recorded calls on that same application object. The reader and finder tests read only cells
 * written earlier in the same test, so each write must come before its read. The state-saver test
 * saves each setting before changing it and restores it last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Talrotro.Util.Collections;
using Talrotro.Util.Excel;
using Talrotro.Util.Report;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Render into an Excel range and read Excel back, against the in-memory Excel stand-in.
    public class ExcelJobsTests
    {
        /// <summary>
        /// Adds one workbook so a renderer has an active workbook and sheet to write into; the
        /// state-saver test adds a second one so there is a workbook to switch away from.
        /// </summary>
        private static ApplicationClass NewExcel()
        {
            var app = new ApplicationClass();
            app.Workbooks.Add();
            return app;
        }

        /// <summary>
        /// Shifts the data block by Offset(col, row) from the target address; with col 1 and target
        /// B2, Prices fills C2:D3, which is why the asserts read C2 and D2 and not B2.
        /// </summary>
        private static IReportLayout Layout(object[,] data, int col = 0, int row = 0)
        {
            return new ReportLayoutAdaptor(new Offset(col, row), new ReportDataAdaptor(data));
        }

        /// <summary>
        /// Two rows by two columns: the first row holds a formula string and a number, the second a
        /// plain text and a cell-reference formula, so one layout checks text written as a formula,
        /// as a number and as a value.
        /// </summary>
        private static readonly object[,] Prices = { { "=BDP(\"IBM US Equity\",\"PX_LAST\")", 1.5 }, { "IBM", "=B2" } };

        [Fact]
        public void ReportRendererExcel_WritesLayoutAndFormats()
        {
            var app = NewExcel();
            var renderer = new ReportRendererExcel(app, 2);
            renderer.InstallFormat(ReportDataFormat.Price, "0.00");

            // The renderer first records a bounds check with the anchor made absolute and the
            // footprint 3 columns by 2 rows: the 2 data columns plus the column offset of 1, and 2
            // rows.
            renderer.OnReportLayout(new ExcelAddress("Sheet1!B2"), Layout(Prices, 1));
            // Price was mapped to "0.00" by InstallFormat above, so this call puts that number
            // format on D2:D3.
            renderer.OnSuggestedFormat(new ExcelAddress("Sheet1!D2:D3"), ReportDataFormat.Price);
            renderer.GotoNewSheet("Prices", false);
            // The address names no sheet, so after GotoNewSheet the block lands on the new Prices
            // sheet, with its second row at A2.
            renderer.OnReportLayout(new ExcelAddress("A1"), Layout(Prices));
            // Names the block written by the last layout on the current sheet: the 2 by 2 block
            // from A1 becomes Prices!$A$1:$B$2.
            renderer.NameCurrentSheetRange("PriceTable");

            Assert.Equal("BBVbeCheckOutOfBounds(Sheet1!$B$2,3,2)", app.Calls[0].ToString());
            Assert.Equal("=BDP(\"IBM US Equity\",\"PX_LAST\")", app.get_Range("Sheet1!C2").Formula);
            Assert.Equal(1.5, app.get_Range("Sheet1!D2").Value2);
            Assert.Equal("0.00", app.get_Range("Sheet1!D3").NumberFormat);
            Assert.Equal("IBM", app.get_Range("Prices!A2").Value2);
            Assert.Equal("Prices!$A$1:$B$2", app.ActiveWorkbook.Names["PriceTable"]);
        }

        [Fact]
        public void ReportRendererExcel_RefusesLayoutPastSheetEdge()
        {
            var app = NewExcel();
            // XFD is the last column a sheet has, so a two-column block anchored there cannot fit
            // and the renderer throws instead of writing.
            Assert.Throws<ReportRendererExcel.OutOfBoundsException>(
                () => new ReportRendererExcel(app, 1).OnReportLayout(new ExcelAddress("Sheet1!XFD1"), Layout(Prices)));
            // Only one call is recorded, the bounds check, so nothing else is called once it
            // fails.
            Assert.Single(app.Calls);
        }

        /// <summary>
        /// A single-cell data source that answers any negative column index with
        /// ReportDataExcelType.CellStyle and every other index with "Bold"; the asserts show the
        /// style renderer then sets the font to Bold and leaves the cell's formula null.
        /// </summary>
        private class StyleData : IReportData
        {
            public int Columns => 1;
            public int Rows => 1;
            public object this[int column, int row] => column < 0 ? (object)ReportDataExcelType.CellStyle : "Bold";
        }

        [Fact]
        public void ReportRendererExcelVariants_DecorateCells()
        {
            var app = NewExcel();
            var at = new ExcelAddress("Sheet1!A1");
            new ReportRendererExcelComment(app, 1, 0).OnReportLayout(at, Layout(new object[,] { { "note" } }));
            // OffsetBy(1, 0) moves one column to the right, so the comment, hyperlink, button and
            // style renderers each decorate their own cell, A1 through D1.
            new ReportRendererExcelHyperlink(app, 1, 0).OnReportLayout(at.OffsetBy(1, 0), Layout(new object[,] { { "http://127.0.0.1/" } }));
            // The text is split at the bar into two parts, which the button assert reads back as
            // "Refresh" and "Go".
            new ReportRendererExcelMacroButton(app, 1, 0).OnReportLayout(at.OffsetBy(2, 0), Layout(new object[,] { { "Refresh|Go" } }));
            new ReportRendererExcelStyle(app, 1, 0).OnReportLayout(at.OffsetBy(3, 0), new ReportLayoutAdaptor(new StyleData()));

            // Grouping rows count from 1 at the layout's first row: Total (1) holds A (2) and B (4), A holds A1 (3).
            var grouping = new RowGroupingAdapter();
            grouping.AddChild(1, new[] { 2, 4 });
            grouping.AddChild(2, new[] { 3 });
            var rows = new object[,] { { "Total" }, { "A" }, { "A1" }, { "B" } };
            // The grouping renderer wraps the offset renderer, which wraps this one, and both
            // wrappers share the same grouping and a zero offset, so the four rows go into A10:A13
            // in order.
            var underlying = new ReportRendererExcelNoRanges(app, 1, 0);
            new ReportRendererExcelGrouping(new ReportRendererExcelOffset(underlying, app, 1, 0, grouping, new Offset(0, 0)),
                app, 1, 0, grouping, new Offset(0, 0)).OnReportLayout(new ExcelAddress("Sheet1!A10"), Layout(rows));

            Assert.Equal("note", app.CellAt("Sheet1!A1").Comment);
            Assert.Equal("http://127.0.0.1/", app.CellAt("Sheet1!B1").Hyperlink);
            Assert.Equal(new[] { "Refresh", "Go" }, app.CellAt("Sheet1!C1").Button);
            Assert.Equal("Bold", app.CellAt("Sheet1!D1").Font);
            Assert.Null(app.CellAt("Sheet1!D1").Formula);
            // Row four of the data, B, lands on sheet row 13, three below the A10 anchor.
            Assert.Equal("B", app.get_Range("Sheet1!A13").Value2);
            // The outline is read with keys 9 to 12 for sheet rows 10 to 13, which hold Total, A,
            // A1 and B. Their levels 0, 1, 2 and 1 are each row's depth in the grouping, and they
            // match the indents checked next. A row with no entry reads as level 0.
            var outline = ((Worksheet)app.Worksheets["Sheet1"]).RowOutlineLevels;
            Assert.Equal(new[] { 0, 1, 2, 1 }, new[] { 9, 10, 11, 12 }.Select(r => outline.TryGetValue(r, out var l) ? l : 0));
            Assert.Equal(new[] { 0, 1, 2, 1 }, new[] { "A10", "A11", "A12", "A13" }.Select(a => app.CellAt("Sheet1!" + a).Indent));
        }

        [Fact]
        public void ReportRendererExcelRot_FindsExcelByCookie()
        {
            var app = NewExcel();
            // Registers the application under the cookie text; ReportRendererExcelRot finds it by
            // that same text and builds its inner renderer through the factory lambda, and the
            // using block disposes it once the layout is written.
            RunningTableUtil.AddObject("ExcelJobsTests", app);
            using (var rot = new ReportRendererExcelRot("ExcelJobsTests", a => new ReportRendererExcel(a, 1)))
                rot.OnReportLayout(new ExcelAddress("Sheet1!A1"), Layout(Prices));
            Assert.Equal("IBM", app.get_Range("Sheet1!A2").Value2);
        }

        [Fact]
        public void ReportRendererExcelFormatSampler_InstallsFormatExcelChoseForSample()
        {
            var app = NewExcel();
            // The sampler is given a DateTime sample for the Date format; the expected "m/d/yyyy"
            // is the number format the application reports for that sample, which is then
            // installed on A1.
            var sampler = new ReportRendererExcelFormatSampler(new ReportRendererExcel(app, 1),
                new KeyValuePair<ReportDataFormat, object>(ReportDataFormat.Date, new DateTime(2020, 1, 31)));
            sampler.OnSuggestedFormat(new ExcelAddress("Sheet1!A1"), ReportDataFormat.Date);
            Assert.Equal("m/d/yyyy", app.get_Range("Sheet1!A1").NumberFormat);
        }

        [Fact]
        public void ReportReaderExcel_ReadsValuesAndCurrentRegion()
        {
            var app = NewExcel();
            // Writes IBM and 2.5 into B2 and C2, and MSFT and x into B3 and C3, so the reads below
            // have known contents.
            new ReportRendererExcel(app, 1).OnReportLayout(new ExcelAddress("Sheet1!B2"), Layout(new object[,] { { "IBM", 2.5 }, { "MSFT", "x" } }));
            var reader = new ReportReaderExcel(app, 1, 0);

            // A single cell comes back as text, a range is flattened row by row with commas, a
            // workbook prefix in brackets is accepted, and a sheet that does not exist gives an
            // empty string.
            Assert.Equal("2.5", reader.ReadReport(new ExcelAddress("Sheet1!C2")));
            Assert.Equal("IBM,2.5,MSFT,x", reader.ReadReport(new ExcelAddress("[Book1]Sheet1!B2:C3")));
            Assert.Equal("", reader.ReadReport(new ExcelAddress("Nowhere!B2")));
            // Starting from C3, the current region grows to the whole filled block B2:C3.
            Assert.Equal("Sheet1!$B$2:$C$3", reader.GetCurrentRegion(new ExcelAddress("Sheet1!C3")).ToString());
            var formulas = new ExcelCellContentRetriever(app).GetFormulasReport(new ExcelAddress("Sheet1!B2:C3"));
            // The first index is the column: [1, 0] is C2, which holds 2.5.
            Assert.Equal("2.5", formulas[1, 0]);
        }

        [Fact]
        public void ExcelFormulaFinderVba_ReadsArrayRecordsAndDropsArraysOutsideRange()
        {
            var app = NewExcel();
            app.get_Range("Sheet1!B2").Formula = "=BDP(\"IBM US Equity\",\"PX_LAST\")";
            app.get_Range("Sheet1!C2:C4").FormulaArray = "=BDH(\"IBM US Equity\",\"PX_LAST\")";
            app.get_Range("Sheet1!D4:D9").FormulaArray = "=BDH(\"VOD LN Equity\",\"PX_LAST\")";

            var found = new List<string>();
            // The finder reports B2, and reports only the top cell of the C2:C4 array. The D4:D9
            // array runs past row 5 of the searched range, so it is dropped; the "?" in the
            // pattern lets both BDP and BDH match.
            using (var reader = new ExcelFormulaFinderVba(app).Execute(new ExcelAddress("Sheet1!A1:F5"), "BD?(", true))
                while (reader.MoveNext())
                    found.Add(reader.Address + " " + reader.IsArrayFormula + (reader.IsArrayFormula ? " " + reader.IsArrayVertical + reader.ArrayMaxSize : ""));

            // "True3" is IsArrayVertical followed by ArrayMaxSize, 3 for the three rows C2:C4;
            // addresses from this finder carry no workbook prefix.
            Assert.Equal(new[] { "Sheet1!$B$2 False", "Sheet1!$C$2 True True3" }, found);
        }

        [Fact]
        public void ExcelFormulaFinder_WalksMatchingFormulasOnceFromTopLeft()
        {
            var app = NewExcel();
            app.get_Range("Sheet1!A1").Formula = "=BDP(\"IBM US Equity\",\"PX_LAST\")";
            app.get_Range("Sheet1!B1").Formula = "BDP as text";
            app.get_Range("Sheet1!A3").Formula = "=bdp(A1,\"NAME\")";
            app.get_Range("Sheet1!B2:B3").FormulaArray = "=BDH(A1,\"PX_LAST\")";

            var found = new List<string>();
            // The search ignores case, since =bdp in A3 is found. B1 is skipped because it is a
            // constant and not a formula, and the B2:B3 array is skipped because its text holds
            // BDH and not BDP. Hits come row by row from the top left, with a workbook prefix.
            using (var reader = new ExcelFormulaFinder(app).Execute(new ExcelAddress("Sheet1!A1:C3"), "BDP"))
                while (reader.MoveNext())
                    found.Add(reader.Address.ToString() + reader.IsArrayFormula);

            Assert.Equal(new[] { "[Book1]Sheet1!$A$1False", "[Book1]Sheet1!$A$3False" }, found);
            // A single cell is searched as the range is: a constant that holds the text is no formula.
            using (var reader = new ExcelFormulaFinder(app).Execute(new ExcelAddress("Sheet1!B1"), "BDP"))
                Assert.False(reader.MoveNext());
        }

        [Fact]
        public void ExcelRehydrationRegion_ReadsArrayOrCurrentRegion()
        {
            var app = NewExcel();
            app.get_Range("Sheet1!C2:C4").FormulaArray = "=BDH(\"IBM US Equity\",\"PX_LAST\")";
            app.get_Range("Sheet1!E2:F3").Formula = "=BDS(\"IBM US Equity\",\"DVD_HIST\")";
            var region = new ExcelRehydrationRegion(app);
            // C3 sits inside the C2:C4 array, so the whole array comes back; the E2:F3 block was
            // entered cell by cell and not as an array, so its current region is returned. Neither
            // result carries a sheet name.
            Assert.Equal("$C$2:$C$4", region.GetRehydrationRegion("Sheet1!C3", "BDH"));
            Assert.Equal("$E$2:$F$3", region.GetRehydrationRegionBDHBDS("Sheet1!E2", "BDS"));
        }

        [Fact]
        public void ExcelStateSavers_SetAndRestoreExcelState()
        {
            var app = NewExcel();
            app.Workbooks.Add();
            var calc = new ExcelCalculationMode(1);
            var events = new ExcelEnableEvents(1);
            var book = new ExcelActiveWorkbook(1, 0);
            // Each Save must come before the matching Set, because Restore returns to the saved
            // value: automatic calculation, events on, and Book2, the workbook added last.
            calc.SaveDefaultMode(app);
            events.SaveDefaultMode(app);
            book.SaveDefaultActiveWorkbook(app);

            calc.SetNewMode(app, XlCalculation.xlCalculationManual);
            events.SetNewMode(app, false);
            book.SetActiveWorkbook(app, "Book1");
            Assert.Equal(XlCalculation.xlCalculationManual, ExcelUtilVba.GetCurrentCalc(app));
            Assert.False(ExcelUtilVba.GetEnableEvents(app));
            Assert.Equal("Book1", app.ActiveWorkbook.Name);

            calc.RestoreDefault(app);
            events.RestoreDefault(app);
            book.RestoreDefault(app);
            Assert.Equal(XlCalculation.xlCalculationAutomatic, ExcelUtilVba.GetCurrentCalc(app));
            Assert.True(ExcelUtilVba.GetEnableEvents(app));
            Assert.Equal("Book2", app.ActiveWorkbook.Name);
        }
    }
}
