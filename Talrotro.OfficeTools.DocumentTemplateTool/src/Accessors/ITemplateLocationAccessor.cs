/*
 * Resolves a template to a string location; the shown implementations return a path, URL, name or
 * null.
 */
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public interface ITemplateLocationAccessor
    {
        string GetTemplateLocation(DbgTemplate template);
    }
}
