namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Delegate for DynamicFilter Changed Event.
    /// </summary>
    public delegate void DynamicFilterChangedDelegate();
}
