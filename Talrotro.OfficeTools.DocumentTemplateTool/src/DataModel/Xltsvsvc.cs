using System.Linq;
using System.Xml.Serialization;
using Talrotro.OfficeTools.DataModel.DbgService;

namespace Talrotro.OfficeTools.DataModel.Xltsvsvc
{
    /// <summary>
    /// Answer of the template service (xltsvsvc) to getLocalizedTemplateLibraryMetadata2Request:
    /// the references and the template areas, each area marked derivative or not.
    /// </summary>
    [XmlRoot("localizedTemplateMetadata", Namespace = XltsvsvcSerializer.Namespace)]
    public class localizedTemplateMetadata_t
    {
        [XmlAttribute] public string langString;

        [XmlArrayItem("R")]
        public TemplateLibraryReferencesR[] References;

        [XmlElement("area")]
        public templateArea_t[] areas;

        /// <summary>The templates of the wanted kind, as a template library.</summary>
        public static TemplateLibrary ToTemplateLibrary(localizedTemplateMetadata_t metadata, bool isDerivTemplates)
        {
            return new TemplateLibrary
            {
                References = metadata.References,
                DBGTemplates = (metadata.areas ?? new templateArea_t[0])
                    .Where(a => a.derivative == isDerivTemplates)
                    .SelectMany(a => a.templates ?? new Template[0]).ToArray()
            };
        }
    }

    public class templateArea_t
    {
        [XmlAttribute] public string name;
        [XmlAttribute] public bool derivative;

        [XmlElement("Template")]
        public Template[] templates;
    }
}
