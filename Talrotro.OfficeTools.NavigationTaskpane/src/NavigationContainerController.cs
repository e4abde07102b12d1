/*
 * Turns the cell address strings Excel reports into single-cell ExcelAddress values, keeps the
 * current and the previous one, and passes both to the scrollbar navigator given in the
 * constructor. Each public call parses the address, then raises OnExcelAddressChanged with the new
 * address; selection changes also ask the navigator to scroll from LastVisibleColumn, which the
 * caller sets beforehand. Scrolling requests raised by the navigator are relayed through the
 * controller's own OnScrollingRequired event.
 */
using System;
using System.Drawing;
using Talrotro.Util;
using Talrotro.OfficeTools.WindowsDocking;

namespace Talrotro.OfficeTools.NavigationTaskpane.WinForm
{
    #region Event Args
    /// <summary>
    /// Carries the new address raised through OnExcelAddressChanged.
    /// </summary>
    public class ControllerAddressEventArgs : EventArgs
    {
        ExcelAddress _address;
        public ControllerAddressEventArgs(ExcelAddress excelAddress)
        {
            _address = excelAddress;
        }

        public ExcelAddress ExcelAddress
        {
            get { return _address; }
        }
    }
    #endregion

    public class NavigationContainerController
    {
        #region Constants
        private const int MAX_COLUMNS_NUM = 259;
        private const int MAX_COLUMNS_NUM_WITHOUT_UI = 255;
        #endregion

        #region Fields
        private Point _controlLocation = Point.Empty;
        private Size _controlSize = Size.Empty;
        private ExcelAddress _excelAddress;
        private ExcelAddress _oldExcelAddress;
        private IScrollbarNavigator _excelScrollbarNavigator;
        private int _lastVisibleColumn;
        #endregion

        #region Ctor
        /// <summary>
        /// Subscribes to the navigator right away, so the navigator passed in must not be null.
        /// </summary>
        public NavigationContainerController(string cookie, Point initialLocation, Size initialSize, IScrollbarNavigator excelScrollbarNavigator)
        {
            _controlLocation = initialLocation;
            _controlSize = initialSize;
            _excelScrollbarNavigator = excelScrollbarNavigator;
            _excelScrollbarNavigator.OnScrollingRequired += _excelScrollbarNavigator_OnScrollingRequired;
        }
        #endregion

        #region Events & Delegates
        public delegate void ControllerAddressEventHandler(object sender, ControllerAddressEventArgs e);
        public event ControllerAddressEventHandler OnExcelAddressChanged;

        public delegate void ControllerNavigationEventHandler(object sender, ControllerNavigationEventArgs e);
        public event ControllerNavigationEventHandler OnScrollingRequired;
        #endregion

        #region Instance Methods
        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        private void AddressChanged()
        {
            if (OnExcelAddressChanged != null)
            {
                OnExcelAddressChanged(this, new ControllerAddressEventArgs(_excelAddress));
            }
        }
        private void ScrollingRequired(int numberOfmoves)
        {
            if (OnScrollingRequired != null)
            {
                OnScrollingRequired(this, new ControllerNavigationEventArgs(numberOfmoves));
            }
        }

        /// <summary>
        /// Relays the navigator's move count with this controller as sender.
        /// </summary>
        private void _excelScrollbarNavigator_OnScrollingRequired(object sender, ControllerNavigationEventArgs e)
        {
            ScrollingRequired(e.NumberOfMoves);
        }
        /// <summary>
        /// Reduces the parsed address to the one cell at its column and row, keeping sheet and
        /// book. Example: a first call at column 2 row 3 sets old and current to that cell; a next
        /// call at column 5 row 7 moves the column 2 row 3 object to old and builds a new current
        /// one. The navigator receives both before any event is raised.
        /// </summary>
        private void GetActiveCellAddress(string strExcelAddress)
        {
            ExcelAddress tempAddress = new ExcelAddress(strExcelAddress, false);

            int iColumnNum = tempAddress.ColumnNum;
            int iRowNum = tempAddress.RowNum;
            var columnName = ExcelAddress.ColNumToDisplay(iColumnNum);
            var rowName = ExcelAddress.RowNumToDisplay(iRowNum);
            var worksheet = tempAddress.Sheet;
            var excelWkb = tempAddress.Book;

            if (_excelAddress == null)
            {
                _oldExcelAddress = new ExcelAddress(excelWkb, worksheet, columnName, rowName, columnName, rowName);
                _excelScrollbarNavigator.OldExcelAddress = _oldExcelAddress;
            }
            else
            {
                _oldExcelAddress = _excelAddress;
                _excelScrollbarNavigator.OldExcelAddress = _oldExcelAddress;
            }

            _excelAddress = new ExcelAddress(excelWkb, worksheet, columnName, rowName, columnName, rowName);
            _excelScrollbarNavigator.ExcelAddress = _excelAddress;
        }
        #endregion

        #region Public Methods
        public void SheetDeactivate(string excelAddress)
        {
            GetActiveCellAddress(excelAddress);
            AddressChanged();
        }
        /// <summary>
        /// Order matters: the addresses are updated, listeners are told, and only then does the
        /// navigator scroll from the last visible column.
        /// </summary>
        public void SheetSelectionChange(string excelAddress)
        {
            GetActiveCellAddress(excelAddress);
            AddressChanged();
            _excelScrollbarNavigator.DoScrollbarNavigation(_lastVisibleColumn);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Set by the container from Excel's notification just before each SheetDeactivate or
        /// SheetSelectionChange.
        /// </summary>
        public int LastVisibleColumn
        {
            get
            {
                return _lastVisibleColumn;
            }
            set
            {
                _lastVisibleColumn = value;
            }
        }
        #endregion
    }
}
