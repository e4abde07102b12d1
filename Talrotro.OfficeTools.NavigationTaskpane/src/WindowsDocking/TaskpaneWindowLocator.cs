using System;
using System.Drawing;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.WindowsDocking
{
    /// <summary>
    /// Places the pane over the right edge of Excel's sheet window and tiles it beside the Excel
    /// window. Excel's windows are found by class: the main window holds XLDESK, which holds the
    /// sheet window EXCEL7, whose horizontal scrollbar is a ScrollBar.
    /// </summary>
    public class TaskpaneWindowLocator
    {
        private const string DESK_CLASS = "XLDESK";
        private const string SHEET_CLASS = "EXCEL7";
        private const string SCROLLBAR_CLASS = "ScrollBar";
        /// <summary>
        /// Width in pixels of a column of the default width.
        /// </summary>
        private const int COLUMN_WIDTH = 64;
        /// <summary>
        /// Tiling must leave Excel at least this wide.
        /// </summary>
        private const int MIN_EXCEL_WIDTH = 400;

        private readonly double _excelVersion;
        private readonly IntPtr _excelHwnd;
        private readonly IntPtr _paneHwnd;
        private readonly int _height;
        private readonly int _width;
        private Rectangle _untiledExcelBounds = Rectangle.Empty;

        public TaskpaneWindowLocator(double excelVersion, IntPtr excelHwnd, IntPtr paneHwnd, Size size, int height, int width)
        {
            _excelVersion = excelVersion;
            _excelHwnd = excelHwnd;
            _paneHwnd = paneHwnd;
            _height = height;
            _width = width;
        }

        /// <summary>
        /// Raised from DoTaskPaneAttachment, before it returns.
        /// </summary>
        public event EventHandler<AttachmentEventArgs> OnWinAttachmentReady;

        public TilingDirection TilingDirection { get; private set; }

        public IntPtr ScrollbarParent { get; private set; }

        public IntPtr HscrollbarHandle { get; private set; }

        public IScrollbarNavigator ScrollbarNavigator { get; private set; }

        /// <summary>
        /// The pane takes the right edge of the sheet window, above its horizontal scrollbar.
        /// </summary>
        public void DoTaskPaneAttachment()
        {
            ScrollbarParent = Win32ApiImports.FindChild(Win32ApiImports.FindChild(_excelHwnd, DESK_CLASS), SHEET_CLASS);
            HscrollbarHandle = Win32ApiImports.FindChild(ScrollbarParent, SCROLLBAR_CLASS);
            Rectangle sheet = Win32ApiImports.GetWindowBounds(ScrollbarParent != IntPtr.Zero ? ScrollbarParent : _excelHwnd);
            int bottom = HscrollbarHandle != IntPtr.Zero ? Win32ApiImports.GetWindowBounds(HscrollbarHandle).Top : sheet.Bottom;

            Size size = new Size(_width, Math.Min(_height, bottom - sheet.Top));
            Point location = new Point(sheet.Right - size.Width, sheet.Top);
            TilingDirection = TilingDirection.Right;
            ScrollbarNavigator = new ScrollbarNavigator(ScrollbarParent, HscrollbarHandle,
                                                        (size.Width + COLUMN_WIDTH - 1) / COLUMN_WIDTH);
            if (OnWinAttachmentReady != null)
                OnWinAttachmentReady(this, new AttachmentEventArgs(size, location));
        }

        /// <summary>
        /// True when the pane is on Excel's screen and that screen leaves Excel room beside it. Also
        /// takes the side of Excel the pane is now on as the tiling direction.
        /// </summary>
        public bool DoTilingValidation()
        {
            Rectangle pane = Win32ApiImports.GetWindowBounds(_paneHwnd);
            Rectangle excel = Win32ApiImports.GetWindowBounds(_excelHwnd);
            TilingDirection = pane.Left + pane.Width / 2 < excel.Left + excel.Width / 2 ? TilingDirection.Left : TilingDirection.Right;

            Screen screen = Screen.FromHandle(_excelHwnd);
            return screen.Bounds.Equals(Screen.FromRectangle(pane).Bounds)
                   && screen.WorkingArea.Width - pane.Width >= MIN_EXCEL_WIDTH;
        }

        /// <summary>
        /// Shrinks Excel to the working area less the pane and puts the pane beside it on the tiling
        /// side. Excel's bounds are kept for DoUnTiling.
        /// </summary>
        public void DoTiling()
        {
            Rectangle area = Screen.FromHandle(_excelHwnd).WorkingArea;
            int paneWidth = Win32ApiImports.GetWindowBounds(_paneHwnd).Width;
            if (_untiledExcelBounds.IsEmpty)
                _untiledExcelBounds = Win32ApiImports.GetWindowBounds(_excelHwnd);
            if (TilingDirection == TilingDirection.None)
                TilingDirection = TilingDirection.Right;

            bool left = TilingDirection == TilingDirection.Left;
            Win32ApiImports.SetWindowBounds(_excelHwnd, new Rectangle(left ? area.Left + paneWidth : area.Left, area.Top,
                                                                      area.Width - paneWidth, area.Height));
            Win32ApiImports.SetWindowBounds(_paneHwnd, new Rectangle(left ? area.Left : area.Right - paneWidth, area.Top,
                                                                     paneWidth, area.Height));
        }

        /// <summary>
        /// Gives Excel back the bounds it had before tiling.
        /// </summary>
        public void DoUnTiling()
        {
            if (_untiledExcelBounds.IsEmpty)
                return;
            Win32ApiImports.SetWindowBounds(_excelHwnd, _untiledExcelBounds);
            _untiledExcelBounds = Rectangle.Empty;
        }
    }
}
