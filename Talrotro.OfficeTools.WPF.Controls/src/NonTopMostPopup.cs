/*
 * Popup that clears the topmost flag of its own window on every opening and then raises
 * OnPopupOpend. BringToFront and SendToBack reorder that window through SetWindowPos, reaching it
 * via the HwndSource that hosts Child.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Interop;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Popup whose window is not topmost, so it stays with its owner instead of floating over
    /// other applications. BringToFront and SendToBack move it within the z-order while it is
    /// open; OnPopupOpend follows every opening.
    /// </summary>
    public class NonTopMostPopup : Popup
    {
        public delegate void OnPopupOpendHandler(object sender, EventArgs e);

        public event OnPopupOpendHandler OnPopupOpend;

        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Runs after base.OnOpened, so IsOpen is already true and SetZOrder does not return
            // early.
            SetZOrder(HWND_NOTOPMOST);
            if (OnPopupOpend != null)
            {
                OnPopupOpend(this, e);
            }
        }

        public void BringToFront()
        {
            // Making the window topmost lifts it above everything; clearing the flag then leaves
            // it first among non-topmost windows.
            SetZOrder(HWND_TOPMOST);
            SetZOrder(HWND_NOTOPMOST);
        }

        public void SendToBack()
        {
            // This only places the window behind topmost windows; it does not push it to the
            // bottom.
            SetZOrder(HWND_NOTOPMOST);
        }

        private void SetZOrder(IntPtr insertAfter)
        {
            if (!IsOpen || Child == null)
            {
                return;
            }
            HwndSource source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source != null)
            {
                // The zero position and size are ignored because of NOMOVE and NOSIZE, and
                // NOACTIVATE leaves focus where it is.
                SetWindowPos(source.Handle, insertAfter, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
            }
        }
    }
}
