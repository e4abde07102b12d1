using System;
using Talrotro.Util;

namespace Talrotro.OfficeTools.WindowsDocking
{
    /// <summary>
    /// Something that scrolls the sheet one step right.
    /// </summary>
    public interface IScrollable
    {
        void ScrollRight();
    }

    /// <summary>
    /// Decides, from the active cell and the previous one, whether the sheet must scroll so that the
    /// active cell is not hidden under the pane.
    /// </summary>
    public interface IScrollbarNavigator
    {
        ExcelAddress OldExcelAddress { set; }

        ExcelAddress ExcelAddress { set; }

        void DoScrollbarNavigation(int lastVisibleColumn);

        event EventHandler<ControllerNavigationEventArgs> OnScrollingRequired;
    }

    /// <summary>
    /// Scrolls Excel's horizontal scrollbar. The pane covers the rightmost hiddenColumns columns of
    /// the sheet window; when the active cell moves right into them, it asks for as many steps as
    /// bring the cell out from under the pane.
    /// </summary>
    public class ScrollbarNavigator : IScrollable, IScrollbarNavigator
    {
        private readonly IntPtr _scrollbarParent;
        private readonly IntPtr _hScrollbar;
        private readonly int _hiddenColumns;
        private ExcelAddress _oldExcelAddress;
        private ExcelAddress _excelAddress;

        public ScrollbarNavigator(IntPtr scrollbarParent, IntPtr hScrollbar, int hiddenColumns = 0)
        {
            _scrollbarParent = scrollbarParent;
            _hScrollbar = hScrollbar;
            _hiddenColumns = hiddenColumns;
        }

        public event EventHandler<ControllerNavigationEventArgs> OnScrollingRequired;

        public ExcelAddress OldExcelAddress
        {
            set { _oldExcelAddress = value; }
        }

        public ExcelAddress ExcelAddress
        {
            set { _excelAddress = value; }
        }

        public void ScrollRight()
        {
            Win32ApiImports.ScrollRight(_scrollbarParent, _hScrollbar);
        }

        /// <summary>
        /// lastVisibleColumn is 1-based, as Excel counts; ExcelAddress.ColumnNum is 0-based.
        /// </summary>
        public void DoScrollbarNavigation(int lastVisibleColumn)
        {
            if (_excelAddress == null || _oldExcelAddress == null)
                return;
            int column = _excelAddress.ColumnNum + 1;
            int firstHiddenColumn = lastVisibleColumn - _hiddenColumns + 1;
            if (column > _oldExcelAddress.ColumnNum + 1 && column >= firstHiddenColumn && column <= lastVisibleColumn
                && OnScrollingRequired != null)
            {
                OnScrollingRequired(this, new ControllerNavigationEventArgs(column - firstHiddenColumn + 1));
            }
        }
    }
}
