namespace Talrotro.Util
{
    /// <summary>
    /// Whether a grid cell shows a keyword (a label) or a value.
    /// </summary>
    public enum CellType
    {
        Value,
        Keyword
    }
}
