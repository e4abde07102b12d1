/*
 * Converts XML to and from the template tool's models. The service's metadata answer is read from
 * a stream, optionally refusing unknown nodes. A user's favourites tree is kept as an XML string
 * in FavoritesStore under a key, in the shape the T_ classes give.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Talrotro.TemplateServices;

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>Reads the template service's metadata answer.</summary>
    public static class XltsvsvcSerializer
    {
        public const string Namespace = Schemas.Namespaces.Xltsvsvc;

        /// <param name="strict">Refuse an answer holding elements or attributes the model does not know.</param>
        public static Xltsvsvc.localizedTemplateMetadata_t DeserilializeTemplateMetadata(Stream stream, bool strict)
        {
            var serializer = new XmlSerializer(typeof(Xltsvsvc.localizedTemplateMetadata_t));
            if (strict)
            {
                // In strict mode any unknown node raises an exception from inside Deserialize, so
                // the read fails instead of skipping the node.
                serializer.UnknownNode += (s, e) => { throw new InvalidDataException("Unknown node " + e.Name + " at line " + e.LineNumber); };
            }
            return (Xltsvsvc.localizedTemplateMetadata_t)serializer.Deserialize(stream);
        }
    }

    /// <summary>Reads and writes a user's favourites tree in the remote favourites store.</summary>
    public static class TemplateFavoritesWebServiceSerializer
    {
        /// <summary>
        /// Built once and reused for every read and write.
        /// </summary>
        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T_TemplateFavorites));

        /// <summary>The favourites saved under the key, or null when none are.</summary>
        public static T_TemplateFavorites DeserilializeTemplateFavorites(string key)
        {
            var xml = FavoritesStore.Get(key);
            // A missing entry is reported as null rather than as an empty favourites tree.
            if (xml == null)
            {
                return null;
            }
            using (var reader = new StringReader(xml))
            {
                return (T_TemplateFavorites)Serializer.Deserialize(reader);
            }
        }

        public static void SerializedTemplateFavorites(string key, T_TemplateFavorites favorites)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, favorites);
                // The XML text is stored only after the whole tree has serialized, so a failing
                // serialization stores nothing.
                FavoritesStore.Put(key, writer.ToString());
            }
        }
    }

    /// <summary>A favourites folder: sub-folders and templates.</summary>
    public class T_Folder
    {
        [XmlAttribute] public string name;
        /// <summary>
        /// No wrapper element: sub-folders and templates appear as repeated Folder and Template
        /// elements directly inside the folder.
        /// </summary>
        [XmlElement("Folder")] public T_Folder[] Folder;
        [XmlElement("Template")] public T_Template[] Template;
    }

    public class T_Template
    {
        [XmlAttribute] public string name;
        [XmlAttribute] public string favLabel;
        [XmlAttribute] public int arrayIndex;
    }

    [XmlRoot("TemplateFavorites")]
    public class T_TemplateFavorites
    {
        public T_Folder Folder;
    }

    public class TemplateRequestException : Exception
    {
        public TemplateRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
