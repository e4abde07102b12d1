/*
 * Splits the columns of one report across a row of segments. Segment n is placed at column Start
 * on row 0 and shows the next Size source columns after those taken by the earlier segments. Cells
 * with no source data show the filler, which is a space character unless another is given. The
 * last segment also takes every column left over, so no source column is dropped.
 */
using System;

namespace Talrotro.Util.Report {

    public class ReportLayoutSegmented : IReportLayout {

        private readonly object filler;

        private readonly IReportData reportData;

        private readonly Segment[] segments;

        public ReportLayoutSegmented(IReportData reportData, Segment[] segments) : this(reportData, segments, ' ') {
        }

        public ReportLayoutSegmented(IReportData reportData, Segment[] segments, Object filler) {
            this.filler = filler;
            this.reportData = reportData;
            this.segments = segments;
            // A null report throws here, at construction, rather than on first use.
            _ = this.reportData.Columns;
        }

        public Object Filler {
            get {
                return this.filler;
            }
        }

        public int Count {
            get {
                return this.segments.Length;
            }
        }

        public Offset TopLeft(int n) {
            return new Offset(this.segments[n].Start, 0);
        }

        public IReportData Values(int n) {
            int offsetSoFar = 0;
            // The source offset is the sum of the earlier segment sizes. The Start values only
            // place segments and do not affect which columns they read.
            for (int i = 0; i < n; i++) offsetSoFar += this.segments[i].Size;
            return new ReportData(this.segments[n].Size, this.reportData, new Offset(offsetSoFar, 0), this.filler, ((n + 1) == this.segments.Length));
        }

        private class ReportData : IReportData {
            private readonly Object filler;
            private readonly int columns;
            private readonly int rows;
            private readonly int columnsWithData;
            private readonly int rowsWithData;
            private readonly Offset offset;
            private readonly IReportData srcReportData;
            public ReportData(int columns, IReportData reportData, Offset offset, Object filler, bool isLastSegment) {
                this.filler = filler;
                // Example with sizes {3, 2, 4}: a 10-column source gives the last segment offset 5
                // with 5 columns remaining, so it has 5 columns. A 4-column source gives the
                // middle segment 1 data column and 1 filler column, and the last segment -1
                // remaining, so it has 4 filler columns.
                int dataRemain = reportData.Columns - offset.col;
                if (isLastSegment) {
                    this.columns = Math.Max(columns, dataRemain);
                    this.columnsWithData = Math.Max(0, dataRemain);
                } else {
                    this.columns = columns;
                    this.columnsWithData = Math.Min(columns, dataRemain);
                    this.columnsWithData = Math.Max(0, this.columnsWithData);
                }
                this.rows = reportData.Rows;
                this.rowsWithData = this.rows;
                this.offset = offset;
                this.srcReportData = reportData;
            }
            public int Columns {
                get {
                    return this.columns;
                }
            }
            public int Rows {
                get {
                    return this.rows;
                }
            }
            public Object this[int column, int row] {
                get {
                    if ((column >= this.columnsWithData) || (row >= this.rowsWithData)) return this.filler;
                    else return this.srcReportData[column + this.offset.col, row];

                }
            }
        }
    }
}
