namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Provides delegates to allow the search button to be accepted across mdis
    /// </summary>
    public delegate void AcceptSearchButtonDelegate();
}
