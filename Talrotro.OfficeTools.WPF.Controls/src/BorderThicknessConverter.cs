using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>Converter for border thickness.</summary>
    public class BorderThicknessConverter : IValueConverter
    {
        /// <summary>Converts a value.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // we use thickness class to pass all the four integer for left, top, right, bottom from a styler file
            Thickness thickness = (Thickness)value;
            string param = parameter as string;
            if (param != null)
            {
                // Lowering the parameter makes the match case-insensitive, so "Left" and "LEFT"
                // both select the left side.
                param = param.ToLower();
                // based on parameter, we only return one. others are all zero, so we can draw just one line
                switch (param)
                {
                    case "left":
                        return new Thickness(thickness.Left, 0, 0, 0);
                    case "top":
                        return new Thickness(0, thickness.Top, 0, 0);
                    case "right":
                        return new Thickness(0, 0, thickness.Right, 0);
                    case "bottom":
                        return new Thickness(0, 0, 0, thickness.Bottom);
                }
            }

            // With no parameter or an unknown one, the input passes through with all four sides.
            // For example, (1,2,3,4) with "top" gives (0,2,0,0), while "middle" gives (1,2,3,4).
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter only.
            throw new NotImplementedException();
        }
    }
}
