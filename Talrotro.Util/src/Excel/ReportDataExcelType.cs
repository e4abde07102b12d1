namespace Talrotro.Util.Excel
{
    /// <summary>
    /// What a report's data stands for in Excel, read from the data's [-1,-1] cell.
    /// </summary>
    public enum ReportDataExcelType
    {
        Default,
        CellStyle,
        Dynamic
    }
}
