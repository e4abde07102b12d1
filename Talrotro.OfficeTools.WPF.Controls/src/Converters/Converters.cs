/*
 * Provides WPF binding value converters for a data grid built from RowDataValue cells. Two of them
 * join arrays into semicolon-separated text and parse text back into arrays. The rest are one-way
 * and derive a context menu, a foreground brush, a text alignment or an integer style code from a
 * cell, a row or a DataMatrixRenderer; their ConvertBack throws NotSupportedException. Several
 * expose a static Instance so XAML can share one object, and the alignment converter relies on the
 * RowDataValue.ColumnIndex that DataMatrixRenderer.OnDataLayout stamps onto each cell.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Talrotro.OfficeTools.WPF.Controls.Renderer;
using Talrotro.Util;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Globalization;

namespace Talrotro.OfficeTools.WPF.Controls.Converters
{
    /// <summary>
    /// Converts a string [] to semicolon separated values.
    /// </summary>
    [ValueConversion(typeof(string[]), typeof(string))]
    public class TextToStringArrayConverter : IValueConverter
    {
        /// <summary>
        /// Joins the elements with ';' and no trailing separator, e.g. {"a","b","c"} gives "a;b;c";
        /// an empty array gives "" and so does null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            string[] strs = value as string[];

            string result = strs.Length > 0 ? strs[0] : "";
            for (int i = 1; i < strs.Length; i++)
            {
                result += ";" + strs[i].ToString();
            }

            return result;
        }

        /// <summary>
        /// Accepts both ',' and ';' as separators and drops empty pieces, so "a,,b;c;" gives
        /// {"a","b","c"}. A comma inside an element therefore splits it on the way back. Null or
        /// empty text gives an empty array, never null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return new string[] { };
            }
            string txt = value.ToString();
            if (String.IsNullOrEmpty(txt))
            {
                return new string[] { };
            }
            else
            {
                return txt.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }

    /// <summary>
    /// Converts an int [] to semicolon separated values.
    /// </summary>
    [ValueConversion(typeof(int[]), typeof(string))]
    public class TextToIntegerArrayConverter : IValueConverter
    {
        /// <summary>
        /// Same joining rule as the string converter, using each int's ToString, e.g. {1,-2,3}
        /// gives "1;-2;3".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            int[] ints = value as int[];

            string result = ints.Length > 0 ? ints[0].ToString() : "";
            for (int i = 1; i < ints.Length; i++)
            {
                result += ";" + ints[i].ToString();
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return new int[] { };
            }
            string txt = value.ToString();
            if (String.IsNullOrEmpty(txt))
            {
                return new int[] { };
            }
            else
            {
                // Each piece goes through Convert.ToInt32, so a piece such as "x" or "99999999999"
                // throws FormatException or OverflowException instead of being skipped. Spaces
                // around digits, as in "1; 2", are accepted by the parse.
                return Array.ConvertAll<string, int>(
                    txt.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries),
                    delegate(string src) { return System.Convert.ToInt32(src); }
                );
            }
        }
    }

    /// <summary>
    /// Converts a rowdata value into a context menu
    /// </summary>
    [ValueConversion(typeof(object), typeof(ContextMenu))]
    public class DataTypeToContextMenuConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance for XAML use; the converter has no fields, so one object can serve every
        /// binding.
        /// </summary>
        public static readonly DataTypeToContextMenuConverter Instance = new DataTypeToContextMenuConverter();

        /// <summary>
        /// Returns a new ContextMenu on every call. It holds the single transparency item only when
        /// the value is a RowDataValue with a fundamental formula and the registry setting enables
        /// legacy transparency; otherwise the menu is empty. The parameter is expected to be an
        /// object[] with the item's Brush at index 0 and its ICommand at index 1, and it is read
        /// only when the item is created.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem menuItemTransparency = null;
            object[] val = parameter as object[];

            RowDataValue data = value as RowDataValue;
            if (data != null && (data.HasFundamentalFormula && ApiRegistrySettings.IsEnabledForLegacyDataTransparency))
            {
                menuItemTransparency = new MenuItem();
                menuItemTransparency.Header = "Show Talrotro Transparency";
                menuItemTransparency.Foreground = (Brush)val[0];
                menuItemTransparency.Command = (ICommand)val[1];

                menu.Items.Add(menuItemTransparency);
            }

            return menu;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }

    }

    /// <summary>
    /// Converts any kind of number value into a proper foreground brush.
    /// </summary>
    [ValueConversion(typeof(object), typeof(SolidColorBrush))]
    public class TextValueToBrushConverter : IValueConverter
    {
        public static readonly TextValueToBrushConverter Instance = new TextValueToBrushConverter();

        /// <summary>
        /// Any value whose ToString parses as a double, in the current culture rather than the
        /// culture argument, is coloured by sign: negatives red, zero and positives green. Values
        /// that do not parse fall through to the RowDataValue check, where Keyword cells get grey
        /// (102,102,102) and every other case gets the blue (21,74,147).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double target = 0;
            // first try to convert the string against double's range
            if (value != null && double.TryParse(value.ToString(), out target))
            {
                if (target < 0)
                {
                    return Brushes.Red;
                }
                else if (target >= 0)
                {
                    return Brushes.Green;
                }
                else
                {
                    // Reached only when the parsed value is NaN, because NaN fails both
                    // comparisons above, so a parsed NaN gets the default blue.
                    return new SolidColorBrush(Color.FromRgb(21, 74, 147));
                }

            }
            else if (value is RowDataValue) // then let it be a string
            {
                if ((value as RowDataValue).CellType == CellType.Keyword)
                {
                    return new SolidColorBrush(Color.FromRgb(102, 102, 102));
                }
                else
                {
                    return new SolidColorBrush(Color.FromRgb(21, 74, 147));
                }
            }
            return new SolidColorBrush(Color.FromRgb(21, 74, 147)); // since 'value' was not a RowDataValue here.
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }

    /// <summary>
    /// Converts any RowDataValue into a proper alignment. 
    /// </summary>
    [ValueConversion(typeof(object), typeof(TextAlignment))]
    public class DataToTextAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// Compared against trimmed, upper-cased text, so " n.a " matches NotAvailable.
        /// </summary>
        private const string NotAvailable = "N.A",
                             Dash = "-";
        public static readonly DataToTextAlignmentConverter Instance = new DataToTextAlignmentConverter();

        /// <summary>
        /// Checks run in a fixed order and the first match wins. Null is right-aligned. A
        /// RowDataValue in column 0 is left-aligned before any content test, so the first column
        /// stays left even when numeric. For example "12.5" in column 2 gives Right, and a plain
        /// string "Total" that is not a RowDataValue gives Left.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return TextAlignment.Right;
            }

            if (value is RowDataValue && (value as RowDataValue).ColumnIndex == 0) return TextAlignment.Left;
            double target = 0;
            // first try to determine if it's either a double or int
            if (double.TryParse(value.ToString(), out target))
            {
                return TextAlignment.Right;
            }

            DateTime targetDate = DateTime.Today;
            // check if it's N.A meaning no action is required for date and strings based cells
            if (value.ToString().Trim().ToUpper() == NotAvailable || DateTime.TryParse(value.ToString(), out targetDate) || value.ToString().Length == 1)
            {
                return TextAlignment.Right;
            }
            else if (value.ToString().Trim().ToUpper() == Dash)
            {
                return TextAlignment.Center;
            }
            else if (value is RowDataValue) // then let it be a string
            {
                if ((value as RowDataValue).CellType == CellType.Keyword)
                {
                    return TextAlignment.Center;
                }
                else
                {
                    return TextAlignment.Left;
                }
            } // since 'value' was not a RowDataValue here.  
            return TextAlignment.Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }

    /// <summary>
    /// Converts an rendered object into a proper column style.
    /// </summary>  
    [ValueConversion(typeof(object), typeof(int))]
    public class DataToTitleColumnStyleConverter : IValueConverter
    {

        /// <summary>
        /// Returns 1, marking the first column as a title column, when the renderer's table has
        /// exactly one column or when every column after the first has a null or empty name. For
        /// example, names {"Title", "", null} give 1 and {"A", "B"} give -1. A value that is not a
        /// DataMatrixRenderer, a null Columns list or a table with no columns also gives -1.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DataMatrixRenderer && ((DataMatrixRenderer)value).DataMatrixTable.Columns != null)
            {
                if (((DataMatrixRenderer)value).DataMatrixTable.Columns.Count == 1)
                {
                    return 1;
                }
                // if it has at least two columns and the rest are null, the first column will considered as title
                else if (((DataMatrixRenderer)value).DataMatrixTable.Columns.Count > 1)
                {
                    for (int i = 1; i < ((DataMatrixRenderer)value).DataMatrixTable.Columns.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(((DataMatrixRenderer)value).DataMatrixTable.Columns[i].Name))
                        {
                            return -1;
                        }
                    }

                    return 1;
                }
            }
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }

    /// <summary>
    /// Converts an rendered object into a proper row style.
    /// </summary>  
    [ValueConversion(typeof(object), typeof(int))]
    public class DataToTitleRowStyleConverter : IValueConverter
    {

        /// <summary>
        /// Expects the row as an object[]; any other value gives -1. Only element 0 decides the
        /// first two cases: a Value cell gives 1 and a Keyword cell gives 2. Otherwise the whole
        /// row is scanned and 3 is returned if any RowDataValue in it is Overrideable, else 0; e.g.
        /// a row whose first cell is a plain string and whose third cell is overrideable yields 3.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is object[])) return -1;
            var values = value as object[];
            if (values[0] is RowDataValue && (values[0] as RowDataValue).CellType == CellType.Value)
            {
                return 1;
            }
            else if (values[0] is RowDataValue && (values[0] as RowDataValue).CellType == CellType.Keyword)
            {
                return 2;
            }
            else if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is RowDataValue && (values[i] as RowDataValue).Overrideable)
                        return 3;
                }
            }

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
