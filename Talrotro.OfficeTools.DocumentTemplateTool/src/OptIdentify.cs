/*
 * Lists the two ways of identifying an option: by name or by index.
 */
namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    internal enum OptIdentify
    {
        ByName,
        ByIndex
    }
}
