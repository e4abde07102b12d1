namespace Talrotro.Util.ServiceAdapters
{
    /// <summary>The Office application a hosted tool works in.</summary>
    public enum OfficeApplicationType
    {
        Undefined,
        Excel,
        PowerPoint,
        Word
    }
}
