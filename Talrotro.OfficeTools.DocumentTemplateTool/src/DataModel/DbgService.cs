using System;
using System.Net;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Talrotro.OfficeTools.DataModel.DbgService
{
    /// <summary>The template library document of the DBG template web service.</summary>
    [XmlRoot("TemplateLibrary")]
    public class TemplateLibrary
    {
        [XmlArrayItem("R")]
        public TemplateLibraryReferencesR[] References;

        [XmlArrayItem("Template")]
        public Template[] DBGTemplates;
    }

    /// <summary>A reference entry: a market, sub-category or client id and its display text.</summary>
    public class TemplateLibraryReferencesR
    {
        [XmlAttribute] public string id;
        [XmlAttribute] public string text;
    }

    /// <summary>A template entry of the library; it carries the DbgTemplate fields.</summary>
    public class Template : DbgTemplate
    {
    }

    /// <summary>
    /// Client of the DBG template web service (Service.asmx), through its HTTP GET binding:
    /// GET {Url}/GetDbgTemplates?manifestFileName=... answers a string element holding the
    /// library XML.
    /// </summary>
    public class Service
    {
        public string Url { get; set; }

        public string ConnectionGroupName { get; set; }

        public string GetDbgTemplates(string manifestFileName)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url + "/GetDbgTemplates?manifestFileName=" + Uri.EscapeDataString(manifestFileName));
            request.ConnectionGroupName = ConnectionGroupName;
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                return XElement.Load(stream).Value;
            }
        }
    }
}
