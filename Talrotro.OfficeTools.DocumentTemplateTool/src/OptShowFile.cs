/*
 * Lists the two choices for a file: show it or hide it.
 */
namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    internal enum OptShowFile
    {
        ShowFile,
        HideFile
    }

}
