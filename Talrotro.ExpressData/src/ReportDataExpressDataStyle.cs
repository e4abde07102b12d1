/*
 * A style grid over an XML table: its child elements are rows and their children are cells. Each
 * cell reads as an int of ReportExcelStyle flags taken from the emphasis and alternatingRows
 * attributes of the cell's first child element. The table element's own flags are added at
 * position (0,1). When the element has no isTitle and its parent's dataTableOrientation is
 * VerticalItems, column and row are swapped, as in the formula table. The number of rows is the
 * count of child elements. The number of columns is the largest cell count of any row, cached
 * after its first computation.
 */
using Talrotro.Util.Excel;
using Talrotro.Util.Report;
using System.Xml.XPath;

namespace Talrotro.ExpressData
{
    public class ReportDataExpressDataStyle : IReportDataExpressData
    {
        private XPathNavigator _nav;
        private int _columns = -1;
        /// <summary>
        /// This is false by default, and so also when isTitle is set, because then the parent is
        /// not consulted.
        /// </summary>
        private bool _isTransposed;

        public ReportDataExpressDataStyle(IXPathNavigable ixpath)
        {
            _nav = ixpath.CreateNavigator();
            XPathNavigator clone = _nav.Clone();
            // Transposed like the formula table (ReportDataTransposableExpressData), so the styles
            // land on the same cells.
            if (string.IsNullOrEmpty(clone.GetAttribute("isTitle", "")))
            {
                clone.MoveToParent();
                _isTransposed = (clone.GetAttribute("dataTableOrientation", "") == "VerticalItems");
            }
        }

        public int Columns
        {
            get { return _isTransposed ? TableRows : TableColumns; }
        }

        public int Rows
        {
            get { return _isTransposed ? TableColumns : TableRows; }
        }
 
        private int TableColumns
        {
					get {
						if (_columns < 0)
						{
							// The SortedList serves as a sorted set of row lengths: a repeated
							// length throws ArgumentException, which is ignored, and the last key
							// is the largest. Rows with 3, 1 and 3 cells give keys {1, 3}, so 3
							// columns.
							var xpathNodeIterator = _nav.SelectChildren(XPathNodeType.Element);
							System.Collections.Generic.SortedList<int, int> maxChildrenPerRow = new System.Collections.Generic.SortedList<int, int>();
							while (xpathNodeIterator.MoveNext())
							{
								try
								{
									maxChildrenPerRow.Add(xpathNodeIterator.Current.SelectChildren(XPathNodeType.Element).Count, 0);
								}
								catch (System.ArgumentException) { }
							}
							_columns = (0 == maxChildrenPerRow.Count) ? 0 : maxChildrenPerRow.Keys[maxChildrenPerRow.Count - 1];
						}
						return _columns;
					}
        }

        private int TableRows
        {
            // This count is not cached and is recomputed on each read.
            get { return _nav.SelectChildren(XPathNodeType.Element).Count; }
        }

        public object this[int column, int row]
        {
            get
            {
                int styleFlag = 0;
                {
                    // (-1,-1) asks for the range type of the whole table rather than a cell.
                    if (-1 == column && -1 == row)
                    {
                        // return the global range as Dynamic XL calculates it
                        return ReportDataExcelType.Dynamic;
                    }
                    if (_isTransposed)
                    {
                        int temp = column;
                        column = row;
                        row = temp;
                    }
                    // The table-level flags join in after the swap, so in a transposed table they
                    // land on display column 1, row 0.
                    if (0 == column && 1 == row)
                    {
                        styleFlag += Xml2Enum(_nav.Clone());
                    }
 
                    string xpath = $"*[{row + 1}]/*[{column + 1}]";
                    XPathNavigator cellNav = _nav.SelectSingleNode(xpath);
                    if (null != cellNav)
                    {
                        // If the cell has no child element, MoveToChild leaves the navigator on
                        // the cell, so the cell's own attributes are read instead.
                        cellNav.MoveToChild(XPathNodeType.Element);
                        styleFlag += Xml2Enum(cellNav);
                    }
                }
                return styleFlag;
            }
        }

        private int Xml2Enum(XPathNavigator nav)
         {
                int style = 0;
                // After reading emphasis, MoveToParent returns to the element, so the
                // alternatingRows lookup searches the element and not the attribute.
                if (nav.MoveToAttribute("emphasis", ""))
                {
                    style |= nav.ValueAsBoolean ? (int)ReportExcelStyle.Bold : 0;
                    nav.MoveToParent();
                }
 
                if (nav.MoveToAttribute("alternatingRows", ""))
                {
                    style |= nav.ValueAsBoolean ? (int)ReportExcelStyle.AlternatingRows : 0;
                }
                return style;
        }
 
 
        public string GetDisplayParameter(int column, int row)
        {
            return null;
        }
 
        public bool GetUseParameterRefList(int column, int row, System.Collections.Generic.List<RelativeToBaseAddress> modelRefs)
        {
            return false;
        }
    }
}
