using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.WindowsDocking
{
    /// <summary>
    /// The window calls the docking code makes. A window of this process that WinForms knows (a form or
    /// control) is handled through WinForms; any other window, such as Excel's own, through user32.
    /// </summary>
    public static class Win32ApiImports
    {
        private const int SM_CYVIRTUALSCREEN = 79;
        private const int WM_HSCROLL = 0x0114;
        private const int SB_LINERIGHT = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static int GetSystemMetrics(int index)
        {
            if (index != SM_CYVIRTUALSCREEN)
                throw new ArgumentOutOfRangeException("index");
            return SystemInformation.VirtualScreen.Height;
        }

        /// <summary>
        /// The window's bounds in screen coordinates.
        /// </summary>
        internal static Rectangle GetWindowBounds(IntPtr hwnd)
        {
            Control control = Control.FromHandle(hwnd);
            if (control != null)
                return control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
            RECT rect;
            GetWindowRect(hwnd, out rect);
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Moves a top-level window.
        /// </summary>
        internal static void SetWindowBounds(IntPtr hwnd, Rectangle bounds)
        {
            Control control = Control.FromHandle(hwnd);
            if (control != null)
                control.Bounds = bounds;
            else
                MoveWindow(hwnd, bounds.X, bounds.Y, bounds.Width, bounds.Height, true);
        }

        /// <summary>
        /// The first direct child of the given window class (for a WinForms control: of that Name), or
        /// IntPtr.Zero.
        /// </summary>
        internal static IntPtr FindChild(IntPtr parent, string className)
        {
            if (parent == IntPtr.Zero)
                return IntPtr.Zero;
            Control control = Control.FromHandle(parent);
            if (control == null)
                return FindWindowEx(parent, IntPtr.Zero, className, null);
            foreach (Control child in control.Controls)
            {
                if (child.Name == className)
                    return child.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Scrolls a horizontal scrollbar one step right, as a click on its right arrow does.
        /// </summary>
        internal static void ScrollRight(IntPtr scrollbarParent, IntPtr hScrollbar)
        {
            ScrollBar scrollBar = Control.FromHandle(hScrollbar) as ScrollBar;
            if (scrollBar == null)
            {
                SendMessage(scrollbarParent, WM_HSCROLL, (IntPtr)SB_LINERIGHT, hScrollbar);
                return;
            }
            scrollBar.Value = Math.Min(scrollBar.Value + scrollBar.SmallChange, scrollBar.Maximum - scrollBar.LargeChange + 1);
        }
    }
}
