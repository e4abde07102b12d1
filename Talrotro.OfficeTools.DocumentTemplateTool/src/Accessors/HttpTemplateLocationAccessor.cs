/*
 * Returns the template's URL with every occurrence of "8290" replaced by the port from
 * SCPortFactory. For example, port 9000 turns host:8290/x into host:9000/x. A null url gives null.
 */
using Talrotro.OfficeTools.DataModel;
using Talrotro.SCIF;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class HttpTemplateLocationAccessor : ITemplateLocationAccessor
    {
        public string GetTemplateLocation(DbgTemplate template)
        {
            return template.url?.Replace("8290", SCPortFactory.Factory().Value.ToString());
        }
    }
}
