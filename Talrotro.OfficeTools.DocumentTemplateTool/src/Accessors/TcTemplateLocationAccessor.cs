/*
 * Instead of producing a file, sends a terminal command that opens the template by its prog id,
 * and returns the template's name. A null or empty prog id is logged and gives null.
 */
using NLog;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class TcTemplateLocationAccessor : ITemplateLocationAccessor
    {
        public string GetTemplateLocation(DbgTemplate metadata)
        {
            var progID = metadata.progid;

            if (progID == null || progID == string.Empty)
            {
                LogManager.GetCurrentClassLogger().Error($"No prog id for '{metadata.name}'");

                return null;
            }

            // The prog id is embedded in the command text as is.
            BofaddinImports.SendTerminalCommandInterop($"fifw xltp /open {progID}<go>", 1);

            return metadata.name;
        }
    }
}
