/*
 * Reads report text at an ExcelAddress and returns an address for its current region.
 */
namespace Talrotro.Util
{
    public interface IReportReader
    {
        string ReadReport(ExcelAddress address);

        ExcelAddress GetCurrentRegion(ExcelAddress address);
    }
}
