/*
 * Unit tests for parts of the WPF controls library: the data matrix renderer, ticker input
 * completion, cell tracking equality, the date-time picker's format blocks and the section panel's
 * dependency properties. Each test builds its objects directly and checks their results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Talrotro.OfficeTools.WPF.Controls;
using Talrotro.OfficeTools.WPF.Controls.Renderer;
using Talrotro.Util;
using Xunit;

namespace Talrotro.OfficeTools.WPF.Controls.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void RendererFillsMatrixAndStampsCellPositions()
        {
            var renderer = new DataMatrixRenderer(new DataMatrix());
            var price = new RowDataValue { Value = 12.5 };
            // The header list names the columns rather than adding a row, leaving two rows; "MSFT"
            // is row 1 and "Px" column 1, so the zero-based position stamped on the RowDataValue
            // must be (1, 1).
            renderer.OnDataLayout(new List<object[]> { new object[] { "IBM", "x" }, new object[] { "MSFT", price } },
                new List<string> { "Ticker", "Px" }, false, false, CellTemplateType.ReferenceValueType);

            DataMatrix matrix = renderer.DataMatrixTable;
            Assert.Equal(new[] { "Ticker", "Px" }, matrix.Columns.Select(c => c.Name));
            Assert.All(matrix.Columns, c => Assert.Equal(CellTemplateType.ReferenceValueType, c.CellTemplate));
            Assert.Equal(2, matrix.Cast<object[]>().Count());
            Assert.Equal(1, price.RowIndex);
            Assert.Equal(1, price.ColumnIndex);
        }

        [Fact]
        public void RendererShowsNotAvailableForMissingOrEmptyData()
        {
            var missing = new DataMatrixRenderer(new DataMatrix());
            missing.OnDataLayout(null, null, false, false, CellTemplateType.ReferenceValueType);
            Assert.Equal("Not Available", missing.DataMatrixTable.Rows.Single()[0]);

            var empty = new DataMatrixRenderer(new DataMatrix());
            // A single empty-string value is treated like null input: both give one row whose
            // first cell reads "Not Available".
            empty.OnDataLayout(new List<object[]> { new object[] { new RowDataValue { Value = "" } } },
                new List<string> { "" }, false, false, CellTemplateType.ReferenceValueType);
            Assert.Equal("Not Available", empty.DataMatrixTable.Rows.Single()[0]);
        }

        [Fact]
        public void CommaSeparatedInputReplacesOnlyTheLastTicker()
        {
            var input = new CommaSeparatedInput();
            // The last fragment is the text after the final separator, a semicolon counting as
            // one, with its leading space kept; appending drops that space, puts the pick in its
            // place and ends with a comma, while SingleInput replaces the whole text.
            Assert.Equal(" MS", input.LastFragment("IBM; MS"));
            Assert.Equal("IBM;MSFT,", input.AppendToLastComma("IBM; MS", "MSFT"));
            Assert.Equal("MSFT", new SingleInput().AppendToLastComma("IBM, MS", "MSFT"));
        }

        [Fact]
        public void CellTrackingFindsACellByPositionOnly()
        {
            // Equality goes by RowIndex and ColumnIndex alone: a differing LeftBorderSelection
            // still matches, swapped indexes do not.
            var tracked = new HashSet<CellTrackingInfo> { new CellTrackingInfo { RowIndex = 2, ColumnIndex = 5, LeftBorderSelection = true } };
            Assert.Contains(new CellTrackingInfo { RowIndex = 2, ColumnIndex = 5 }, tracked);
            Assert.DoesNotContain(new CellTrackingInfo { RowIndex = 5, ColumnIndex = 2 }, tracked);
        }

        [Fact]
        public void TimePickerFieldsStepWithWrapAndTakeTypedValues()
        {
            // Invariant culture fixes the "/" separators and the PM designator that the expected
            // strings below rely on.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            List<Block> blocks = Block.Parse("MM/dd/yyyy hh:mm tt");
            var date = new DateTime(2024, 1, 31, 23, 59, 0);
            Assert.Equal("01/31/2024 11:59 PM", Block.Format(blocks, date));
            // Separators are blocks too, so MM is 0, dd 2, mm 8 and tt 10; Start is the character
            // offset, 3 for the day after "01/".
            Block month = blocks[0], day = blocks[2], minute = blocks[8], ampm = blocks[10];
            Assert.Equal(3, day.Start);

            // Stepping by one wraps within the field: month from January 31 clamps to February 29
            // of 2024, day 31 goes to 1, minute 59 goes to 0 with no carry into the hour, and
            // AM/PM turns 23:59 into 11:59; typed values set the field directly, and month 13
            // leaves the date unchanged.
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 0), month.Change(date, 1, true));
            Assert.Equal(new DateTime(2024, 1, 1, 23, 59, 0), day.Change(date, 1, true));
            Assert.Equal(new DateTime(2024, 1, 31, 23, 0, 0), minute.Change(date, 1, true));
            Assert.Equal(new DateTime(2024, 1, 31, 11, 59, 0), ampm.Change(date, -1, true));
            Assert.Equal(new DateTime(2024, 1, 12, 23, 59, 0), day.Change(date, 12, false));
            Assert.Equal(date, month.Change(date, 13, false));
        }

        [Fact]
        public void SectionPanelIsCreatedWithAnIntHeaderFontSizeAndKeepsItsValuesWhereTheTemplateBinds()
        {
            // WPF refuses to register an int property whose default is no int, so the type could not be created.
            Assert.IsType<int>(new SectionPanel().GetValue(SectionPanel.HeaderFontSizeProperty));
            var panel = new SectionPanel { Header = "Dates", HeaderFontSize = 14 };
            Assert.Equal("Dates", panel.GetValue(SectionPanel.HeaderProperty));
            Assert.Equal(14, panel.GetValue(SectionPanel.HeaderFontSizeProperty));
        }
    }
}
