namespace Talrotro.Util.Report
{
    /// <summary>
    /// The kind of value a report cell holds; a renderer maps each to its own number format.
    /// </summary>
    public enum ReportDataFormat
    {
        General,
        Number,
        Price,
        Percent,
        Date,
        DateTime,
        Text
    }
}
