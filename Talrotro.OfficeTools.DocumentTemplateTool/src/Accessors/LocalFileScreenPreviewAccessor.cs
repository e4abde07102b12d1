/*
 * Serves previews and template files from a fixed local repository folder per culture. The preview
 * accessor maps a template name to an XML file, deserializes it as AvailablePreviews, and decodes
 * the first preview's base64 text into an image. Any failure there yields the default placeholder.
 * The location accessor copies the template into a Talrotro data folder under the temp path and
 * returns the copy's path, or null.
 */
using System;
using System.Drawing;
using System.IO;

using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class LocalFileScreenPreviewAccessor : IScreenPreviewAccessor
    {

        public Image GetScreenPreview(DbgTemplate metadata)
        {
            return GetScreenPreview(metadata, System.Globalization.CultureInfo.CurrentUICulture);
        }

        public Image GetScreenPreview(DbgTemplate metadata, System.Globalization.CultureInfo culture)
        {
            try
            {
                // For example, Book.xls becomes BOOK.XML and Deal becomes DEAL.XML. A.XLSX does
                // not end in .XLS, so it becomes A.XLSX.XML. A null name throws and falls to the
                // catch.
                var name = metadata.name.ToUpper();
                name = (name.EndsWith(".XLS") ? name.Replace(".XLS", ".XML") : name + ".XML");
                // The culture renders as its name, such as en-US, which selects the subfolder.
                name = $"d:\\repository\\{culture}\\{name}";

                Preview[] previews = null;
                using (var reader = new StreamReader(name))
                {
                    // The serializer expects a root element named AvailablePreviews containing
                    // Previews.
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AvailablePreviews));
                    var avail = (AvailablePreviews)serializer.Deserialize(reader);
                    previews = avail.Previews;
                }

                // Only the first preview is used; a missing file, an empty list or bad base64 all
                // end up in the catch.
                // The image keeps reading from this stream for its lifetime, so it is not disposed here.
                var memoryStream = new MemoryStream(Convert.FromBase64String(previews[0].Value), false);
                return Image.FromStream(memoryStream);
            }
            catch (Exception)
            {
                // Failures are not logged; the caller simply receives the placeholder image.
                return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
            }
        }
    }

    public class LocalFileTemplateLocationAccessor : ITemplateLocationAccessor
    {
        public string GetTemplateLocation(DbgTemplate metadata)
        {
            var name = metadata.name;
            // This accessor always uses the current UI culture, unlike the preview overload, which
            // accepts a culture argument.
            var originFolder = $"d:\\Repository\\{System.Globalization.CultureInfo.CurrentUICulture}\\";
            var destinationFolder = $"{Path.GetTempPath()}\\Talrotro\\data\\";
            var originFilename = $"{originFolder}{name}";
            var destinationFileName = $"{destinationFolder}{name}";

            // Both checks reject names containing segments such as ..\ that would read or write
            // outside the two folders.
            if (!IsInsideFolder(originFilename, originFolder) || !IsInsideFolder(destinationFileName, destinationFolder))
            {
                return null;
            }

            if (!File.Exists(originFilename))
            {
                return null;
            }

            Directory.CreateDirectory(destinationFolder);

            // Overwrite is true, so an earlier copy with the same name is replaced.
            File.Copy(originFilename, destinationFileName, true);

            return destinationFileName;
        }

        /// <summary>
        /// The folder is normalized to one trailing separator before the case-insensitive prefix
        /// check, so sibling folders sharing a prefix do not match.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
