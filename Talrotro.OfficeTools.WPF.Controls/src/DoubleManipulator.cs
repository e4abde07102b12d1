/*
 * Value converter computing a clamped, scaled reciprocal. Convert returns Numerator / (Multiplier
 * × (value + Delta)) / Denominator, clamped to [MinValue, MaxValue]. ConvertBack solves that
 * formula for the original value. The shared Reverse instance maps x to −1/x. The value must be a
 * boxed double, or the cast throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>A custom component that scales a number by delta, multiplier and ratio within bounds.</summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class DoubleManipulator : IValueConverter
    {
        #region static properties

        /// <summary>
        /// With delta 0 and multiplier −1, an input of 4 converts to −0.25.
        /// </summary>
        public static readonly DoubleManipulator Reverse = new DoubleManipulator(0, -1);

        #endregion

        #region properties

        public double Multiplier { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double Denominator { get; set; }

        public double Numerator { get; set; }

        public double Delta { get; set; }

        #endregion

        #region constructor

        public DoubleManipulator(double delta, double multiplier)
        {
            Delta = delta;
            Multiplier = multiplier;
            Denominator = 1;
            Numerator = 1;
            MaxValue = double.MaxValue;
            MinValue = double.MinValue;
        }

        public DoubleManipulator(double delta)
            : this(delta, 1)
        {
            // Default multiplier is set to 1
        }

        public DoubleManipulator()
            : this(0, 1)
        {
            // Default delta is set to 0
        }

        #endregion

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With the defaults, 4 gives 1 / (1 × 4) / 1 = 0.25. An input equal to −Delta divides
            // by zero, giving ±Infinity, which the clamp turns into MaxValue or MinValue.
            return Math.Max(MinValue, Math.Min(MaxValue, (Numerator / (Multiplier * ((double)value + Delta))) / Denominator));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is the exact inverse of Convert when no clamping occurred. For example, 0.25
            // gives 1 / (1 × 0.25 × 1) − 0 = 4.
            return Math.Max(MinValue, Math.Min(MaxValue, Numerator / (Multiplier * (double)value * Denominator) - Delta));
        }

        #endregion
    }
}
