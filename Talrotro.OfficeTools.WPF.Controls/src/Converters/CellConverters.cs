using System;
using System.Globalization;
using System.Windows.Data;
using Talrotro.Util;

namespace Talrotro.OfficeTools.WPF.Controls.Converters
{
    /// <summary>
    /// A cell is read-only unless it holds a RowDataValue marked Overrideable.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public class CellTypeToReadOnlyConverter : IValueConverter
    {
        public static readonly CellTypeToReadOnlyConverter Instance = new CellTypeToReadOnlyConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RowDataValue data = value as RowDataValue;
            return !(data != null && data.Overrideable);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }

    /// <summary>
    /// Gives the sign of a numeric cell for the colour triggers: 1 above zero, -1 below, 0 for zero
    /// and for anything that is not a number.
    /// </summary>
    [ValueConversion(typeof(object), typeof(int))]
    public class PositiveNegativeValueToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            if (value == null || !double.TryParse(value.ToString(), out number))
            {
                return 0;
            }
            return number > 0 ? 1 : number < 0 ? -1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }

    /// <summary>
    /// Text labels may spill over into empty neighbouring cells: keyword cells, and text that is
    /// neither a number nor a date in the first column. Numbers, dates and empty cells stay
    /// within their cell.
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public class ValueToOverlappingStyleConverter : IValueConverter
    {
        public static readonly ValueToOverlappingStyleConverter Instance = new ValueToOverlappingStyleConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RowDataValue data = value as RowDataValue;
            if (data == null)
            {
                return false;
            }
            if (data.CellType == CellType.Keyword)
            {
                return true;
            }
            string text = data.ToString();
            double number;
            DateTime date;
            return data.ColumnIndex == 0 && text.Length > 0
                && !double.TryParse(text, out number) && !DateTime.TryParse(text, out date);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
