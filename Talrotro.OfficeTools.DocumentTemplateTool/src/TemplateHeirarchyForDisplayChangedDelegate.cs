using Talrotro.OfficeTools.DataModel;
using System;


namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Delegate for TemplateHeirarchyForDisplayChanged Event.
    /// </summary>
    public delegate void TemplateHeirarchyForDisplayChangedDelegate();
}
