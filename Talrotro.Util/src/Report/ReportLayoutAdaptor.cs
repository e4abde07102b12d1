/*
 * Places one or more report data blocks at given top-left offsets to form a layout, keeping the
 * offsets and blocks in two arrays matched by index. The single-block constructors put a block at
 * offset (0, 0) or at one given offset. The array constructor rejects arrays of different lengths
 * with ArgumentException.
 */
using System;

using Talrotro.Util.Report;
using Talrotro.Util.Excel;

namespace Talrotro.Util.Report
{
    public class ReportLayoutAdaptor : IReportLayout
    {
        private readonly Offset[] offsetList;

        private readonly IReportData[] valuesList;

        public ReportLayoutAdaptor(IReportData reportData)
            : this(new Offset(0, 0), reportData)
        {
        }

        public ReportLayoutAdaptor(Offset topLeft, IReportData reportData)
            : this(new Offset[] { topLeft }, new IReportData[] { reportData })
        {
        }

        public ReportLayoutAdaptor(Offset[] offsetList, IReportData[] valuesList)
        {
            if (offsetList.Length != valuesList.Length) throw new ArgumentException();
            this.offsetList = offsetList;
            this.valuesList = valuesList;
        }

        /**
        * The minimum size that this layout requires on an Excel range
        */
        public static Offset LayoutBounds(IReportLayout reportLayout)
           {
           // The bounds are exclusive ends: a block at column 2, row 1 with 3 columns and 4 rows
           // needs (5, 5). An empty layout gives (0, 0).
           int maxColumn = 0;
           int maxRow = 0;

           for (int offsetIndex = 0; offsetIndex < reportLayout.Count; offsetIndex++)
              {
              try
                    {
                    Offset topLeft = reportLayout.TopLeft(offsetIndex);
                    IReportData report = reportLayout.Values(offsetIndex);
                    maxColumn = Math.Max(maxColumn, topLeft.col + report.Columns);
                    maxRow = Math.Max(maxRow, topLeft.row + report.Rows);
                    }
              catch (ArgumentException)
                    {
                    throw new ReportRendererExcel.OutOfBoundsException();
                    }
              }

           return new Offset(maxColumn, maxRow);
           }

        public int Count
        {
            get { return this.offsetList.Length; }
        }

        public Offset TopLeft(int index)
        {
            return this.offsetList[index];
        }

        public IReportData Values(int index)
        {
            return this.valuesList[index];
        }
    }
}
