namespace Talrotro.Util
{
    /// <summary>The Office application a component works in.</summary>
    public enum ApplicationType
    {
        Excel,
        PowerPoint,
        Word
    }
}
