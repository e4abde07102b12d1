/*
 * Signature for handlers told which DbgTemplate has become the selected one.
 */
using Talrotro.OfficeTools.DataModel;


namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    public delegate void SelectedTemplateChangedDelegate(DbgTemplate template);
}
