/*
 * Works out a column width for an element by finding its enclosing ItemsControl, reading the
 * property named by the converter parameter from each item through reflection, and mapping the
 * longest text length to one of three widths. It only converts one way.
 */
using Talrotro.OfficeTools.WPF.Controls.Utils;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Talrotro.OfficeTools.WPF.Controls.Converters
{
    public class TextToWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int maxTextLength = 0;
                // The value must be a FrameworkElement; a failed cast throws and the catch returns
                // 45.
                ItemsControl itemsControl = VisualTreeHelperMethods.GetVisualParent<ItemsControl>((System.Windows.FrameworkElement)value);
                if (itemsControl == null)
                {
                    return 45;
                }
                var items = itemsControl.Items;
                if (items == null)
                {
                    return 45;
                }
                string propName = (string)parameter;

                foreach (var item in items)
                {
                    // GetProperty yields null for an unknown name, so the call throws and the
                    // width falls back to 45.
                    object propValue = item.GetType().GetProperty(propName).GetValue(item, null);
                    if (propValue != null && propValue.ToString().Length > maxTextLength)
                    {
                        maxTextLength = propValue.ToString().Length;
                    }
                }

                // For example, a longest value of "Overdue" (7 characters) gives 60. No items, or
                // only null values, leave 0, which reaches the default and gives 65.
                switch (maxTextLength)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        return 45;
                    case 7:
                    case 8:
                        return 60;
                    default: return 65;
                }
            }
            catch
            {
                // Any failure, such as a missing property, falls back to the
                // narrowest width.
                return 45;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so the binding must be one-way.
            throw new NotImplementedException();
        }
    }
}
