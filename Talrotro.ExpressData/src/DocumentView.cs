/*
 * Two container blocks that place child report blocks side by side (horizontal) or one above
 * another (vertical). The horizontal panel takes its width from SumColumns and its height from
 * MaxRows over the children. The vertical panel uses MaxColumns and SumRows instead. Both sizes
 * are worked out on first read and cached. Cell reads, display-parameter lookups and
 * parameter-reference queries go to UtilReportData helpers, which find the child that owns a cell.
 * The column and row those helpers hand back are what the child receives.
 */
using Talrotro.Util.Report;
using System.Xml.XPath;

namespace Talrotro.ExpressData
{
    public class ReportDataStackPanelHorizontal<T> : IReportDataExpressData
    {
        private IReportDataExpressData[] _children;
        /// <summary>
        /// -1 marks "not yet computed". Columns fills the cache on its first read, so a child whose
        /// size changes after that is not reflected here.
        /// </summary>
        private int _columns = -1;
        private int _rows = -1;

        public ReportDataStackPanelHorizontal(XPathNavigator pane, DictionaryView<T> views)
        {
            // Children are built from the pane's XML, with views passed along to the helper.
            _children = UtilReportData<T>.Xml2IReportData(pane, views);
        }

        public int Columns
        {
            get
            {
                if (_columns < 0)
                {
                    _columns = UtilReportData<T>.SumColumns(_children);
                }
                return _columns;
            }
        }

        public int Rows
        {
            get
            {
                if (_rows < 0)
                {
                    _rows = UtilReportData<T>.MaxRows(_children);
                }
                return _rows;
            }
        }

        public object this[int column, int row]
        {
            get
            {
                return UtilReportData<T>.ReportDataFromColumn(_children, column, row);
            }
        }
        public string GetDisplayParameter(int column, int row)
        {
            // Column and row are passed by ref, so after the call they hold the position the
            // helper chose for the child, and that is what gets forwarded below; no child gives
            // null.
            var child = UtilReportData<T>.CalcChildFromColumn(_children, ref column, ref row);
            if (null != child)
            {
                return child.GetDisplayParameter(column, row);
            }
            return null;
        }
        public bool GetUseParameterRefList(int column, int row, System.Collections.Generic.List<RelativeToBaseAddress> modelRefs)
        {
            var child = UtilReportData<T>.CalcChildFromColumn(_children, ref column, ref row);
            if (null == child)
            {
                // With no child at this cell, modelRefs is left alone here and false reports that
                // no references were found.
                return false;
            }
            return child.GetUseParameterRefList(column, row, modelRefs);
        }
    }

    public class ReportDataStackPanelVertical<T> : IReportDataExpressData
    {
        private IReportDataExpressData[] _children;
        private int _columns = -1;
        private int _rows = -1;

        /// <summary>
        /// The array is stored, not copied, so later changes to it by the caller are seen by cell
        /// reads but not by sizes already cached.
        /// </summary>
        public ReportDataStackPanelVertical(IReportDataExpressData[] children)
        {
            _children = children;
        }

        public ReportDataStackPanelVertical(XPathNavigator pane, DictionaryView<T> views)
        {
            _children = UtilReportData<T>.Xml2IReportData(pane, views);
        }

        public int Columns
        {
            get
            {
                if (_columns < 0)
                {
                    // Width and height are the mirror of the horizontal panel: the widest child
                    // sets Columns, and the children's rows are summed.
                    _columns = UtilReportData<T>.MaxColumns(_children);
                }
                return _columns;
            }
        }

        public int Rows
        {
            get
            {
                if (_rows < 0)
                {
                    _rows = UtilReportData<T>.SumRows(_children);
                }
                return _rows;
            }
        }

        public object this[int column, int row]
        {
            get
            {
                return UtilReportData<T>.ReportDataFromRow(_children, column, row);
            }
        }

        public string GetDisplayParameter(int column, int row)
        {
            // CalcChildFromRow plays the part CalcChildFromColumn plays in the horizontal panel,
            // again rewriting column and row through ref.
            var child = UtilReportData<T>.CalcChildFromRow(_children, ref column, ref row);
            if (null != child)
            {
                return child.GetDisplayParameter(column, row);
            }
            return null;
        }
        public bool GetUseParameterRefList(int column, int row, System.Collections.Generic.List<RelativeToBaseAddress> modelRefs)
        {
            var child = UtilReportData<T>.CalcChildFromRow(_children, ref column, ref row);
            if (null == child)
            {
                return false;
            }
            return child.GetUseParameterRefList(column, row, modelRefs);
        }
    }
}
