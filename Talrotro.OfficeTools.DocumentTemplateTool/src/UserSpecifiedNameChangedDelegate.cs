using System;


namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Delegate for Custom Filtering User Input events.
    /// </summary>
    public delegate void UserSpecifiedNameChangedDelegate();
}
