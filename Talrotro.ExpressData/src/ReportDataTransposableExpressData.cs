/*
 * A formula table over XML: the element's children are rows and their children are cells. Each
 * cell's text has its parameter placeholders replaced through UtilParameterReference. When the
 * element has no isTitle and its parent's dataTableOrientation is VerticalItems, display column
 * and row are swapped into XML row and column. The size is the union of the table's own extent
 * with the rectangles declared by cells carrying Model/@columns. It is recomputed on every read,
 * not cached. ScanAndPreprocess must have run before a non-empty cell is read, because the static
 * controller it creates does the replacement.
 */
using Talrotro.Util.Report;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.XPath;

namespace Talrotro.ExpressData
{
    public class ReportDataTransposableExpressData : IReportDataExpressData
    {
        private System.Xml.XPath.XPathNavigator _nav;
        private bool _isTransposed;

        public ReportDataTransposableExpressData(XPathNavigator nav)
        {
            _nav = nav;
            XPathNavigator clone = nav.Clone();
            // With isTitle set, the parent is not read and the table is never transposed.
            if (string.IsNullOrEmpty(clone.GetAttribute("isTitle", "")))
            {
                clone.MoveToParent();
                _isTransposed = (clone.GetAttribute("dataTableOrientation", "") == "VerticalItems");
            }
        }

        public bool GetUseParameterRefList(int column, int row, System.Collections.Generic.List<RelativeToBaseAddress> modelRefs)
        {
            var cellNavigator = GetCellNavigator(ref column, ref row);
            if (null == cellNavigator)
            {
                return false;
            }
            // The path is absolute, so it reads the UseParameterRefs children of the document
            // element whatever cell this is; the cell only has to exist.
            var refs = cellNavigator.Select($"/*/UseParameterRefs/*");
            if (0 == refs.Count)
            {
                return false;
            }
            while (refs.MoveNext())
            {
                var name = refs.Current.GetAttribute("value", "");
                // Column and row here are the XML positions after the swap. The indexer passes the
                // same swapped values to ReplaceParameterRef, so the recorded entries match.
                modelRefs.Add(new RelativeToBaseAddress(name, this, column, row));
            }
            return true;
        }

        private XPathNavigator GetCellNavigator(ref int column, ref int row)
        {
            if (_isTransposed)
            {
                int temp = column;
                column = row;
                row = temp;
            }
            // 0 based into 1 based
            string path = $"*[{row + 1}]/*[{column + 1}]";
            return _nav.SelectSingleNode(path);
        }

        public int Columns
        {
            get
            {
                return CalculateOuterRectangle().Width;
            }
        }

        int xRawColumns
        {
            get
            {
                return CalculateOuterRectangle().Width;
            }
        }

        public int Rows
        {
            get
            {
                return CalculateOuterRectangle().Height;
            }
        }

        int xRawRows
        {
            get { return CalculateOuterRectangle().Height; }
        }
        public object this[int column, int row]
        {
            get
            {
                if (_isTransposed)
                {
                    int temp = column;
                    column = row;
                    row = temp;
                }
                // 0 based into 1 based
                string path = $"*[{row + 1}]/*[{column + 1}]";
                XPathNavigator cellNavigator = _nav.SelectSingleNode(path);
                if (null == cellNavigator)
                {
                    return string.Empty;
                }
                // Value joins the text of the cell and all its descendants.
                string value = cellNavigator.Value;
                if (string.IsNullOrEmpty(value))
                {
                    return value;
                }
                // Parameter placeholders are replaced through the shared controller, using the
                // swapped position and this instance as the report key.
                return UtilParameterReference.ReplaceParameterRef(column, row, this, value);
            }
        }

        private Rectangle CalculateOuterRectangle()
        {
            List<Rectangle> list = new List<Rectangle>();
            XPathNodeIterator rowNI = _nav.SelectChildren(XPathNodeType.Element);
            // get the max width or height as appropriate
            SortedList<int, int> maxChildrenPerRow = new SortedList<int, int>();
            int row = -1;
            while (rowNI.MoveNext())
            {
                ++row;
                XPathNavigator rowNav = rowNI.Current;
                int column = -1;
                XPathNodeIterator columnNI = rowNav.SelectChildren(XPathNodeType.Element);
                while (columnNI.MoveNext())
                {
                    ++column;
                    XPathNavigator columnNav = columnNI.Current;
                    // Model is read from the cell's child element; cells without a columns
                    // attribute add no rectangle.
                    XPathNavigator columns = columnNav.SelectSingleNode("Model/@columns");
                    XPathNavigator rows = columnNav.SelectSingleNode("Model/@rows");
                    if (null != columns)
                    {
                        int x = (_isTransposed) ? row : column;
                        int y = (_isTransposed) ? column : row;
                        int c = 0;
                        int r = 0;
                        // A value that fails to parse stays 0, and the 0 < c && 0 < r test below
                        // then drops that rectangle.
                        int.TryParse(columns.Value, out c);
                        int.TryParse(rows.Value, out r);

                        // if not transposed swap the column rows
                        if (!_isTransposed)
                        {
                            // Example: untransposed, a cell at row 1, column 2 with columns=3 and
                            // rows=5 gives Rectangle(2,1,5,3). Unioned with a 4-row, 3-wide table
                            // (0,0,3,4), this yields 7 columns and 4 rows.
                            var t = c; c = r; r = t;
                        }
                        if (0 < c && 0 < r)
                        {
                            list.Add(new Rectangle(x, y, c, r));
                        }
                    }
                }
                // Row lengths are gathered as sorted keys, and the last key is the widest row.
                int childCount = rowNav.SelectChildren(XPathNodeType.Element).Count;
                if (!maxChildrenPerRow.ContainsKey(childCount))
                {
                    maxChildrenPerRow.Add(childCount, 0);
                }
            }
            Rectangle detected = Union(list);
            int crossDimensionCount = 0;
            if (0 != maxChildrenPerRow.Count)
            {
                crossDimensionCount = maxChildrenPerRow.Keys[maxChildrenPerRow.Count - 1];
            }
            int rowCount = _nav.SelectChildren(XPathNodeType.Element).Count;
            int c1 = (_isTransposed) ? rowCount : crossDimensionCount;
            int r1 = (_isTransposed) ? crossDimensionCount : rowCount;
            // Union with the base rectangle, which starts at the origin, keeps the result at 0,0
            // even when no Model rectangles were found and detected is Empty.
            return Rectangle.Union(detected, new Rectangle(0, 0, c1, r1));
        }

        /// <summary>
        /// A rectangle is dropped only when it lies wholly inside the earlier ones, and it may be
        /// added once per earlier rectangle it misses. Duplicates do not change the union.
        /// </summary>
        private Rectangle Union(List<Rectangle> listRect)
        {
            if (0 == listRect.Count)
            {
                return Rectangle.Empty;
            }
            List<Rectangle> NoRepeats = new List<Rectangle>();
            NoRepeats.Add(listRect[0]);
            for (int i = 1; i < listRect.Count; i++)
            {
                for (int j = 0; j < i; j++)
                {
                    Rectangle t = listRect[j];
                    if (!t.Contains(listRect[i]))
                    {
                        NoRepeats.Add(listRect[i]);
                    }
                }
            }

            Rectangle tempRect = NoRepeats[0];
            for (int i = 1; i < NoRepeats.Count; i++)
            {
                tempRect = Rectangle.Union(tempRect, NoRepeats[i]);
            }
            return tempRect;
        }

        public string GetDisplayParameter(int column, int row)
        {
            var cellNavigator = GetCellNavigator(ref column, ref row);
            if (null == cellNavigator)
            {
                return null;
            }
            // A cell's display parameter is its useOverriddenRef attribute: empty when the
            // attribute is absent, null when the cell does not exist.
            return cellNavigator.GetAttribute("useOverriddenRef", "");
        }

    }
}
