/*
 * Supplies tree-view icons for the template tool. On Windows, SHGetFileInfo and the tree's image
 * list come straight from shell32 and the system image list. Elsewhere, SHGetFileInfo fills only
 * an icon index, which SystemImageList.IndexOf draws on first use and keeps in a managed
 * ImageList. SetTVImageList attaches that ImageList to the tree, so the indices returned line up
 * with the drawn images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    /// <summary>
    /// Shell icon lookups for the template trees. On Windows they use the shell's system image
    /// list; elsewhere (Mono) a small image list of drawn folder and workbook icons stands in,
    /// with one index per folder state and per file extension.
    /// </summary>
    internal static class ShellAPI
    {
        [Flags]
        public enum SHGFI : uint
        {
            SmallIcon = 0x1,
            OpenIcon = 0x2,
            UseFileAttributes = 0x10,
            SysIconIndex = 0x4000
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Only Win32NT counts as Windows; every other platform takes the drawn-icon path.
        /// </summary>
        internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [DllImport("shell32.dll", CharSet = CharSet.Auto, EntryPoint = "SHGetFileInfo")]
        private static extern IntPtr NativeSHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

        public static IntPtr SHGetFileInfo(string path, uint fileAttributes, out SHFILEINFO info, uint size, SHGFI flags)
        {
            if (IsWindows)
            {
                return NativeSHGetFileInfo(path, fileAttributes, out info, size, flags);
            }
            // Only iIcon is filled; the other fields keep their defaults.
            info = new SHFILEINFO();
            const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
            // The directory attribute picks a folder key, open or closed according to the OpenIcon
            // flag. Files are keyed by their lowercased extension, so "Report.XLSX" and "b.xlsx"
            // share the ".xlsx" icon.
            info.iIcon = SystemImageList.IndexOf((fileAttributes & FILE_ATTRIBUTE_DIRECTORY) != 0
                ? ((flags & SHGFI.OpenIcon) != 0 ? "<open folder>" : "<folder>")
                : System.IO.Path.GetExtension(path).ToLowerInvariant());
            // A nonzero result, so callers that test for zero treat the lookup as successful.
            return new IntPtr(1);
        }
    }

    /// <summary>Gives tree views the small icons of the system image list.</summary>
    internal static class SystemImageList
    {
        private const int TVM_SETIMAGELIST = 0x1109;
        private const int TVSIL_NORMAL = 0;
        /// <summary>
        /// SysIconIndex (0x4000) combined with SmallIcon (0x1) from the SHGFI flags.
        /// </summary>
        private const uint SHGFI_SYSICONINDEX_SMALL = 0x4001;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out ShellAPI.SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private static readonly ImageList _images = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
        private static readonly List<string> _keys = new List<string>();

        public static void SetTVImageList(IntPtr treeViewHandle)
        {
            if (ShellAPI.IsWindows)
            {
                ShellAPI.SHFILEINFO info;
                // With the system-icon-index flag, SHGetFileInfo returns the handle of the system
                // image list, which TVM_SETIMAGELIST then installs as the tree's normal image
                // list.
                var list = SHGetFileInfo("C:\\", 0, out info, (uint)Marshal.SizeOf(typeof(ShellAPI.SHFILEINFO)), SHGFI_SYSICONINDEX_SMALL);
                SendMessage(treeViewHandle, TVM_SETIMAGELIST, new IntPtr(TVSIL_NORMAL), list);
                return;
            }
            // Only a managed TreeView found from the handle gets the drawn icons; any other handle
            // is left alone.
            var tree = Control.FromHandle(treeViewHandle) as TreeView;
            if (tree != null)
            {
                tree.ImageList = _images;
            }
        }

        /// <summary>The index of the drawn icon for a key (folder state or extension), drawn on first use.</summary>
        internal static int IndexOf(string key)
        {
            // The lock keeps _keys and _images growing together, so a key's position in _keys is
            // always its image index.
            lock (_keys)
            {
                int index = _keys.IndexOf(key);
                if (index >= 0)
                {
                    return index;
                }
                var bitmap = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(bitmap))
                {
                    // The two folder keys get a folder shape, lighter when open; every extension
                    // gets the same page with a green block.
                    if (key.EndsWith("folder>"))
                    {
                        g.FillRectangle(Brushes.Goldenrod, 1, 3, 6, 3);
                        g.FillRectangle(key == "<open folder>" ? Brushes.Khaki : Brushes.Gold, 1, 5, 14, 9);
                    }
                    else
                    {
                        g.FillRectangle(Brushes.White, 3, 1, 11, 14);
                        g.DrawRectangle(Pens.Gray, 3, 1, 10, 13);
                        g.FillRectangle(Brushes.SeaGreen, 1, 5, 8, 7);
                    }
                }
                _images.Images.Add(bitmap);
                _keys.Add(key);
                // Both lists were appended once, so the new index is the last position.
                return _keys.Count - 1;
            }
        }
    }
}
