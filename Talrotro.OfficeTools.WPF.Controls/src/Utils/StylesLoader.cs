/*
 * Supplies WPF styles and data templates, either looked up by key in a XAML resource dictionary
 * embedded in the assembly that defines DualHeaderExpander, or built in code for DataGrid column
 * headers. It also adds extension methods that search the visual tree. The resource lookups parse
 * the embedded XAML again on every call, so each call returns objects from a fresh dictionary.
 * GetColumnHeaderStyle picks one of two code-built header styles by CellTemplateType. The
 * visual-tree helpers walk down depth-first for a child of a given type, or up the parent chain
 * for an ancestor of that type.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Controls;
using Talrotro.OfficeTools.WPF.Controls.Renderer;

namespace Talrotro.OfficeTools.WPF.Controls.Utils
{
    // Styles loader from the embedded resource
    public class StylesLoader
    {
        /// <summary>
        /// Must match the manifest resource name exactly; if it does not, GetManifestResourceStream
        /// returns null and no dictionary is loaded.
        /// </summary>
        private const string EMBEDDED_STYLES_PATH = "Talrotro.OfficeTools.WPF.Controls.Resources.EmbeddedStyles.xaml";

        /// <summary>
        /// Scans the keys one by one and matches on the key's ToString and on the entry being a
        /// Style, so a key naming a DataTemplate or other resource is skipped. Returns null when
        /// nothing matches.
        /// </summary>
        public static Style GetStyleFromResource(string styleName)
        {
            ResourceDictionary r = XamlReader.Load(typeof(DualHeaderExpander).Assembly.GetManifestResourceStream(EMBEDDED_STYLES_PATH)) as ResourceDictionary;
            foreach (object styleKey in r.Keys)
            {
                if (styleKey.ToString() == styleName && (r[styleKey] is Style))
                {
                    return r[styleKey] as Style;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetStyleFromResource, but it keeps only DataTemplate entries.
        /// </summary>
        public static DataTemplate GetDataTemplateFromResource(string dataTemplateName)
        {
            ResourceDictionary r = XamlReader.Load(typeof(DualHeaderExpander).Assembly.GetManifestResourceStream(EMBEDDED_STYLES_PATH)) as ResourceDictionary;
            foreach (object dataTemplateKey in r.Keys)
            {
                if (dataTemplateKey.ToString() == dataTemplateName && (r[dataTemplateKey] is DataTemplate))
                {
                    return r[dataTemplateKey] as DataTemplate;
                }
            }
            return null;
        }

        /// <summary>
        /// History, subscription and fundamental value types get the compact grey header.
        /// History-with-segments, reference and override-reference types get the larger black one,
        /// and any other type returns null.
        /// </summary>
        public static Style GetColumnHeaderStyle(CellTemplateType cellTemplateType)
        {
            switch (cellTemplateType)
            {
                case CellTemplateType.HistoryValueType:
                case CellTemplateType.SubscriptionValueType:
                case CellTemplateType.FundamentalValueType:
                    return GetDefaultColumnHeaderStyle();
                case CellTemplateType.HistoryValueWithSegmentsType:
                case CellTemplateType.ReferenceValueType:
                case CellTemplateType.OverrideReferenceValueType:
                    return GetReferenceColumnHeaderStyle();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a new Style on every call: black bold 12-point text, left-aligned content, height
        /// 25, and a border of thickness 2 on top and bottom only.
        /// </summary>
        private static Style GetReferenceColumnHeaderStyle()
        {
            Style style = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            double fontSize = 12;
            double height = 25;
            style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, Brushes.Black));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.BackgroundProperty, Brushes.White));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, FontWeights.Bold));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.FontSizeProperty, fontSize));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.MarginProperty, new Thickness(1, 1, 3, 1)));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0, 2, 0, 2)));
            style.Setters.Add(new Setter(FrameworkElement.HeightProperty, height));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
            return style;
        }

        /// <summary>
        /// Builds a new Style on every call: grey (102,102,102) bold 10-point text, centred
        /// content, height 16. The size values are doubles because FontSize and Height are double
        /// properties, and a setter value of another type is rejected by WPF.
        /// </summary>
        private static Style GetDefaultColumnHeaderStyle()
        {
            Style style = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            double fontSize = 10;
            style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, new SolidColorBrush(Color.FromRgb(102, 102, 102))));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.BackgroundProperty, Brushes.White));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.FontWeightProperty, FontWeights.Bold));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.FontSizeProperty, fontSize));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.MarginProperty, new Thickness(3, 1, 3, 1)));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            style.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            style.Setters.Add(new Setter(FrameworkElement.HeightProperty, 16.0));
            return style;
        }
    }

    public static class VisualTreeHelperMethods
    {
        /// <summary>
        /// Searches depth-first in pre-order. Each child is tested, and if it is not a T its own
        /// subtree is searched before the next sibling, so the first match in that order wins. The
        /// parent itself is never returned, and the result is null when no match exists.
        /// </summary>
        public static T GetVisualChild<T>(this Visual parent) where T : Visual
        {
            T child = null;
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        /// <summary>
        /// Tests the starting object itself first, so an element that is already a T comes back
        /// unchanged. Otherwise it follows VisualTreeHelper.GetParent upward until a T is found, or
        /// until the root's null parent ends the loop and null is returned.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }
    }
}
