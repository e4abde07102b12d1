/*
 * Renderer decorator that shifts every report layout and suggested format by a fixed column and
 * row offset before passing it to the underlying renderer. Sheet changes and range naming are
 * passed on unchanged.
 */
using System;
using System.Collections.Generic;

namespace Talrotro.Util.Report
{
    public class ReportRendererOffset : IReportRenderer
    {
        private readonly Offset offset;

        private readonly IReportRenderer underlying;

        public ReportRendererOffset(Offset offset, IReportRenderer underlying)
        {
            this.offset = offset;
            this.underlying = underlying;
        }

        public void OnSuggestedFormat(ExcelAddress address, ReportDataFormat format)
        {
            // OffsetBy takes the column shift first and then the row shift, matching the col and
            // row fields of Offset.
            this.underlying.OnSuggestedFormat(address.OffsetBy(this.offset.col, this.offset.row), format);
        }
        public void OnSuggestedFormats(List<string> addresses, List<ReportDataFormat> formats)
        {
            throw new System.NotImplementedException();
        }

        public void OnReportLayout(ExcelAddress address, IReportLayout reportLayout)
        {
            this.underlying.OnReportLayout(address.OffsetBy(this.offset.col, this.offset.row), reportLayout);
        }

        public void GotoNewSheet(string name, bool createNewBook)
        {
            this.underlying.GotoNewSheet(name, createNewBook);
        }

        public void NameCurrentSheetRange(string name)
        {
            this.underlying.NameCurrentSheetRange(name);
        }
    }
}
