using System;
using System.Xml.Serialization;

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>
    /// One template of the library, as the service describes it, plus the state the dialog keeps
    /// on it (arrayIndex, isIncluded, type), which the hierarchy factory fills.
    /// </summary>
    public class DbgTemplate
    {
        [XmlAttribute] public string name;
        [XmlAttribute] public string title;
        public string description;
        [XmlAttribute] public string author;
        [XmlAttribute] public string version;
        [XmlAttribute] public DateTime date;
        [XmlAttribute] public string url;
        [XmlAttribute] public string progid;
        [XmlAttribute] public string imageid;
        [XmlAttribute] public string bundleName;
        [XmlAttribute] public string bundleVersion;
        [XmlElement("category")] public Category[] categories;
        [XmlElement("player")] public string[] players;
        [XmlElement("modelType")] public string[] modelTypes;
        [XmlElement("keyword")] public string[] keywords;

        /// <summary>Position in DbgTemplateHeirarchy.Templates; tree nodes carry it as their Name.</summary>
        [XmlIgnore] public int arrayIndex;
        [XmlIgnore] public bool isIncluded;
        [XmlIgnore] public DbgTemplateType type;
    }

    /// <summary>Market id of a template, with an optional sub-category.</summary>
    public class Category
    {
        [XmlAttribute] public string main;
        [XmlAttribute] public string sub;
    }

    /// <summary>
    /// File types of templates. The lower-case member names are the file extensions, and the
    /// values run from zero without gaps (WindowsIcons.Icons is indexed by them).
    /// </summary>
    public enum DbgTemplateType
    {
        xls = 0,
        xlt,
        xlsx,
        xltx,
        xlsm,
        xltm,
        xlsb
    }
}
