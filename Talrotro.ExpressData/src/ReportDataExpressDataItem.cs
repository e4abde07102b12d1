/*
 * A one-by-one report block backed by one XML element. For the style type, every position returns
 * ReportExcelStyle.Default. Otherwise only (0,0) has content, picked in this order: a BDP formula
 * when the element has a field and a security (its own or an ancestor's); then the value of the
 * Parameters entry named by displayParameter; then the text attribute. Every other position is
 * empty.
 */
using Talrotro.Util.Report;
using System.Xml.XPath;

namespace Talrotro.ExpressData
{
    public class ReportDataExpressDataItem<T> : IReportDataExpressData
    {
        private XPathNavigator _nav;

        public ReportDataExpressDataItem(XPathNavigator nav)
        {
            _nav = nav;
        }

        public int Columns
        {
            get { return 1; }
        }

        public int Rows
        {
            get { return 1; }
        }

        public object this[int column, int row]
        {
            get
            {
                // The style check comes before the position check, so even positions outside the
                // single cell return Default.
                if (typeof(T) == typeof(ReportDataExpressDataStyle))
                {
                    return ReportExcelStyle.Default;
                }
                if (column != 0 || row != 0)
                {
                    return string.Empty;
                }
                return ComposeBDP();
            }
        }

        private object ComposeBDP()
        {
            string name = _nav.GetAttribute("field", "");
            if (!string.IsNullOrEmpty(name))
            {
                string security = _nav.GetAttribute("security", "");
                if (string.IsNullOrEmpty(security))
                {
                    // Without its own security, the element takes one from an ancestor; with none
                    // found, the null-conditional leaves security null.
                    security = _nav.SelectSingleNode("ancestor::*/@security")?.Value;
                }
                if (!string.IsNullOrEmpty(security))
                {
                    // For example, security ABC and field PRICE give =BDP("ABC","PRICE").
                    return $"=BDP(\"{security}\",\"{name}\")";
                }
            }
            var oDisplayParameterValue = GetDisplayParameterValue();
            if (oDisplayParameterValue != null)
            {
                return oDisplayParameterValue;
            }
            return _nav.GetAttribute("text", "");
        }

        private object GetDisplayParameterValue()
        {
            string pDisplayParameter = GetDisplayParameter(0, 0);
            if (pDisplayParameter != "")
            {
                // The Parameters element is searched anywhere in the document ("//"), not only
                // near this element; a missing entry gives null, so the text attribute is used.
                string path = $"//Parameters/*[@name='{pDisplayParameter}']/@value";
                XPathNavigator xPathNavigator = _nav.SelectSingleNode(path);
                if (xPathNavigator != null)
                {
                    return xPathNavigator.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Only (0,0) carries a display parameter. GetAttribute gives an empty string, not null,
        /// when the attribute is missing, and the caller above relies on that.
        /// </summary>
        public string GetDisplayParameter(int column, int row)
        {
            if (column != 0 || row != 0)
            {
                return "";
            }
            return _nav.GetAttribute("displayParameter", "");
        }

        public bool GetUseParameterRefList(int column, int row, System.Collections.Generic.List<RelativeToBaseAddress> modelRefs)
        {
            return false;
        }
    }
}
