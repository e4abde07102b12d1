/*
 * Supplies a placeholder image embedded in the assembly, whatever the template or culture. The
 * HTTP and local-file preview accessors fall back to it when their own loading fails.
 */
using System.Drawing;
using System.Reflection;


namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class DefaultScreenPreviewAccessor : IScreenPreviewAccessor
    {
        private static readonly string RESOURCE_NAME = "Talrotro.OfficeTools.DocumentTemplateTool.Resources.PreviewNotAvailable.gif";

        public Image GetScreenPreview(DataModel.DbgTemplate metadata)
        {
            return GetScreenPreview(metadata, System.Globalization.CultureInfo.CurrentUICulture);
        }

        public Image GetScreenPreview(DataModel.DbgTemplate metadata, System.Globalization.CultureInfo culture)
        {
            // Each call decodes a new Image from a fresh resource stream. The resource name must
            // match the embedded file's namespace-qualified name exactly.
            return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME));
        }
    }
}
