/*
 * Resolves a template to a local file path by exporting its latest version through the smart
 * client's Excel application registry. It also provides a static facade that picks the location,
 * inventory and preview accessors. The facade chooses the location accessor from registry settings
 * on each call, while inventory and preview requests go to fixed accessor types. A static
 * constructor reads a development marker file once, before the facade is first used.
 */
using System.IO;

using Talrotro.OfficeTools.DataModel;
using Talrotro.SmartClient.RemoteServices;

using NLog;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    /// <summary>
    /// Exports into the same temp "Talrotro\data" folder that the bundle accessor downloads into.
    /// </summary>
    public class SmartClientTemplateLocationAccessor : ITemplateLocationAccessor
    {
        public string GetTemplateLocation(DbgTemplate metadata)
        {
            var progID = metadata.progid;

            // Null and empty prog ids both give null, but an id made only of whitespace passes
            // this check.
            if (progID == null || progID == string.Empty)
            {
                LogManager.GetCurrentClassLogger().Error($"No prog id for '{metadata.name}'");

                return null;
            }

            // A bare prog id such as "Abc" is given the default prefix, becoming
            // "Talrotro.TemplateLibrary.Abc".
            progID = progID.Contains(".") ? progID : $"Talrotro.TemplateLibrary.{progID}";

            // The lookup uses the prefixed id, so "Abc" and "Talrotro.TemplateLibrary.Abc" find
            // the same entry.
            var app = SmartHost.Applications.Excel[progID];

            if (app == null)
            {
                LogManager.GetCurrentClassLogger().Error($"progID '{progID}' for '{metadata.name}'");

                return null;
            }

            // The trailing separator marks the export target as a directory.
            var destPath = Path.Combine(Path.GetTempPath(), "Talrotro", "data") + Path.DirectorySeparatorChar;

            // The cast needs the looked-up application to be a SmartApplication; if it is not, an
            // InvalidCastException leaves this method instead of a logged null.
            app.Export(((SmartApplication)app).Versions.Latest, destPath);

            // The file is assumed to be exported under the template's own name.
            return Path.Combine(destPath, metadata.name);
        }
    }

    public class TemplateLibraryAccessorFacade
    {

        /// <summary>
        /// Holds the trimmed devurl.txt contents, and stays null when that file is absent.
        /// </summary>
        private static string _localFilePath;

        /// <summary>
        /// A devurl.txt file beside the assembly marks development mode; its trimmed contents are
        /// kept in the static field.
        /// </summary>
        static TemplateLibraryAccessorFacade()
        {
            // The module's fully qualified name is the path of the loaded assembly file, so
            // devurl.txt is looked for beside the assembly rather than in the working directory.
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var fileName = methodBase.Module.FullyQualifiedName;

            var devUrlFile = Path.Combine(Path.GetDirectoryName(fileName), "devurl.txt");
            if (File.Exists(devUrlFile))
            {
                LogManager.GetCurrentClassLogger().Warn("Using development server for inventory data access.");

                using (var reader = new StreamReader(devUrlFile))
                {
                    _localFilePath = reader.ReadToEnd().Trim();
                }
            }
        }

        public static DbgTemplateHeirarchy GetTemplateHierarchy(System.Globalization.CultureInfo culture)
        {
            // Each call builds a new accessor, so no hierarchy is cached between calls.
            ITemplateInventoryAccessor accessor = new BasvTemplateInventoryAccessor(isDerivTemplates: false);
            
            return accessor.GetTemplateHierarchy(culture);
        }

        public static DbgTemplateHeirarchy GetDerivativeTemplateHierarchy(System.Globalization.CultureInfo culture)
        {
            return new BasvTemplateInventoryAccessor(isDerivTemplates: true).GetTemplateHierarchy(culture);
        }

        public static ITemplateInventoryAccessor GetWebServiceTemplateInventoryAccessor()
        {
            return new WebServiceTemplateInventoryAccessor();
        }

        public static System.Drawing.Image GetScreenPreview(Talrotro.OfficeTools.DataModel.DbgTemplate metadata)
        {
            // Preview failures come back as the default image rather than as an exception.
            IScreenPreviewAccessor preview = new HttpScreenPreviewAccessor();

            return preview.GetScreenPreview(metadata);
        }

        /// <summary>
        /// The bundle setting takes precedence over the terminal setting; when neither is set, the
        /// local client is used.
        /// </summary>
        public static string GetTemplateLocation(DbgTemplate metadata)
        {
            ITemplateLocationAccessor accessor;

            // The settings are read on every call, so a change applies from the next lookup.
            if (Util.ApiRegistrySettings.IsEnabledForBundleTemplateTool)
            {
                accessor = new BundleTemplateLocationAccessor();
            }
            else if (Util.ApiRegistrySettings.IsEnabledForXltpTemplateTool)
            {
                accessor = new TcTemplateLocationAccessor();
            }
            else
            {
                accessor = new SmartClientTemplateLocationAccessor();
            }
            
            return accessor.GetTemplateLocation(metadata);
        }
    }
}
