using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace Talrotro.Util
{
    /// <summary>
    /// Reads resources embedded in an assembly by their manifest name.
    /// </summary>
    public static class EmbeddedResource
    {
        /// <exception cref="FileNotFoundException">The assembly holds no resource of that name.</exception>
        public static Stream Open(Assembly assembly, string name)
        {
            Stream stream = assembly.GetManifestResourceStream(name);
            if (stream == null)
                throw new FileNotFoundException("No embedded resource " + name + " in " + assembly.GetName().Name, name);
            return stream;
        }

        public static XslCompiledTransform LoadXslt(Assembly assembly, string name)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            using (XmlReader reader = XmlReader.Create(Open(assembly, name)))
                transform.Load(reader);
            return transform;
        }
    }
}
