namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Provides delegates to allow the OK button to be accepted across mdis
    /// </summary>
    public delegate void AcceptOKButtonDelegate();
}
