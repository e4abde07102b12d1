/*
 * Wraps a raw window handle as a Windows Forms IWin32Window and declares the user32 calls and
 * MessageBox constants used for the quit confirmation dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.LinkManagerUI
{
    /// <summary>
    /// Lets code that expects an IWin32Window owner accept a plain HWND.
    /// </summary>
    public class Win32Window : IWin32Window
    {
        private readonly IntPtr _handle;

        public Win32Window(IntPtr val)
        {
            _handle = val;
        }

        public IntPtr Handle
        {
            get { return _handle; }
        }
    }

    public static class Win32Imports
    {
        /// <summary>
        /// Returns the parent or owner window of the given handle; LinkManagerUI uses the result as
        /// the owner of its dialog.
        /// </summary>
        [DllImport("user32.Dll")]
        public static extern IntPtr GetParent(IntPtr hwndCtl);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int MessageBox(IntPtr hWnd, String lpText, String lpCaption, uint uType);

        public static uint MB_OKCANCEL = 0x00000001;
        public static uint MB_ICONWARNING = 0x00000030;
        public static uint MB_SYSTEMMODAL = 0x00001000;
        public static uint MB_APPLMODAL = 0x00000;
        public static uint MB_TASKMODAL = 0x00002000;

        public static int IDOK = 1;
        public static int IDCANCEL = 2;
    };
}
