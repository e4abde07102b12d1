namespace Talrotro.Util
{
    /// <summary>
    /// Formats a field's value for display.
    /// </summary>
    public interface IFieldFormatter
    {
        string Format(string value);
    }
}
