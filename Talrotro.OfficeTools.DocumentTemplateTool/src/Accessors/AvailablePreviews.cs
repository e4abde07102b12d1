/*
 * Describes the XML shape of a preview list. Each preview carries its type as an attribute and its
 * data as element text, and LocalFileScreenPreviewAccessor decodes that text as base64.
 */
using System.Xml.Serialization;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class Preview
    {
        [XmlAttribute]
        public PreviewType Type;

        [XmlText]
        public string Value;
    }

    public class AvailablePreviews
    {
        public Preview[] Previews;
    }
}
