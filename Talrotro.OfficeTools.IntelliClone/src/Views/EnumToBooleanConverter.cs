using System;
using System.Globalization;
using System.Windows.Data;

namespace Talrotro.OfficeTools.IntelliClone.Views
{
    /// <summary>
    /// Checks the radio button whose ConverterParameter names the enum value bound; checking one
    /// sets the bound value to that name.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
