/*
 * Adds Excel format strings to report rendering, as one default plus per-ReportDataFormat
 * overrides.
 */
namespace Talrotro.Util.Excel
{
    using Report;
    using Threading;

    public interface IReportRendererExcel : IReportRenderer
    {
        void InstallDefaultFormat(string excelFormat);

        void InstallFormat(ReportDataFormat dataFormat, string excelFormat);
    }
}
