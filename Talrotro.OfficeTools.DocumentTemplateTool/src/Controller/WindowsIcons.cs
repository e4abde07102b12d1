/*
 * Caches system image-list icon indices for closed and open folders and for each DbgTemplateType,
 * looked up through SHGetFileInfo by name or extension. ReadExcelIconIndex must run before the
 * static fields are read; until then every index is 0.
 */
using System.Runtime.InteropServices;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    internal class WindowsIcons
    {
        public static int FolderIconClosedIndex;

        public static int FolderIconOpenIndex;

        /// <summary>
        /// Indexing by (int)value requires the enum's values to run from 0 to count minus one.
        /// </summary>
        public static int[] Icons = new int[System.Enum.GetValues(typeof(DbgTemplateType)).Length];

        public static void ReadExcelIconIndex()
        {
            var fileInfo = new ShellAPI.SHFILEINFO();
            // These are the Win32 system-icon-index and use-file-attributes flags, so the shell
            // answers from the attributes given and no real file is needed.
            int dwFlags = 0x4010;

            ShellAPI.SHGFI icoFlag1 = (ShellAPI.SHGFI)(dwFlags | 0x000000001); // SHGFI_SMALLICON
            ShellAPI.SHGFI icoFlag2 = (ShellAPI.SHGFI)(dwFlags | 0x000000002); // SHGFI_OPENICON

            ShellAPI.SHGetFileInfo("folder", 0x00000010, out fileInfo, (uint)Marshal.SizeOf(fileInfo), icoFlag1);
            FolderIconClosedIndex = fileInfo.iIcon;

            ShellAPI.SHGetFileInfo("folder", 0x00000010, out fileInfo, (uint)Marshal.SizeOf(fileInfo), icoFlag2);
            FolderIconOpenIndex = fileInfo.iIcon;

            foreach (DbgTemplateType fileTypeID in System.Enum.GetValues(typeof(DbgTemplateType)))
            {
                // The extension comes from the enum member's name. For example, a member named
                // Xlsx asks for the icon of .Xlsx.
                ShellAPI.SHGetFileInfo("." + fileTypeID, 0x00000080, out fileInfo, (uint)Marshal.SizeOf(fileInfo), icoFlag1);
                Icons[(int)fileTypeID] = fileInfo.iIcon;
            }
        }
    }
}
