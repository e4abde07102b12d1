/*
 * Adds one data block in front of an underlying layout. Index 0 is the new block at its own
 * offset, and index n reads underlying entry n - 1, so index 3 maps to underlying entry 2.
 */
namespace Talrotro.Util.Report
{
    public class ReportLayoutPreceder : IReportLayout
    {
        private IReportLayout underlyingReport;

        private IReportData reportData;

        private Offset offset;

        public ReportLayoutPreceder(IReportLayout underlyingReport, IReportData reportData, Offset offset)
        {
            this.underlyingReport = underlyingReport;
            this.reportData = reportData;
            this.offset = offset;
        }
        
        public int Count
        {
            // The count includes the added block, so it is one more than the underlying count.
            get { return this.underlyingReport.Count + 1; }
        }

        public Offset TopLeft(int index)
        {
            if (index == 0) return this.offset;
            else return this.underlyingReport.TopLeft(index - 1);
        }

        public IReportData Values(int index)
        {
            if (index == 0) return this.reportData;
            else return this.underlyingReport.Values(index - 1);
        }
    }
}
