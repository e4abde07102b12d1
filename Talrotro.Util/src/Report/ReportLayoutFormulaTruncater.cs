/*
 * Presents an underlying layout with the same offsets and count, but wraps each block in a
 * ReportDataFormulaTruncater, creating a new wrapper on every Values call.
 */
namespace Talrotro.Util.Report
{
    public class ReportLayoutFormulaTruncater : IReportLayout
    {
        private readonly IReportLayout underlying;

        public ReportLayoutFormulaTruncater(IReportLayout underlying)
        {
            this.underlying = underlying;
        }

        public int Count
        {
            get { return this.underlying.Count; }
        }

        public Offset TopLeft(int index)
        {
            return this.underlying.TopLeft(index);
        }

        public IReportData Values(int index)
        {
            return new ReportDataFormulaTruncater(this.underlying.Values(index));
        }
    }
}
