/*
 * Maps each ShapeAndSourceFileValidationStatus to its member name as text for WPF bindings, and
 * through Parse maps those names back to the status.
 */
using System;
using System.Windows.Data;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels {

    [ValueConversion(typeof(ShapeAndSourceFileValidationStatus), typeof(string))]
    public class ShapeAndSourceFileValidationStatusToStringConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Any target type other than string throws.
            if (targetType != typeof(string))
                throw new InvalidOperationException("The target must be a string!");

            // Each status converts to the text Parse accepts for it, so all four survive a round
            // trip. An unlisted value throws instead of getting fallback text.
            switch ((ShapeAndSourceFileValidationStatus)value) {
                case ShapeAndSourceFileValidationStatus.Invalid: return "Invalid"; 
                case ShapeAndSourceFileValidationStatus.StillValidating: return "StillValidating"; 
                case ShapeAndSourceFileValidationStatus.Valid: return "Valid"; 
                case ShapeAndSourceFileValidationStatus.NotAccessible: return "NotAccessible"; 
                default: throw new InvalidOperationException("ShapeAndSourceFileValidationStatus!");
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                // Non-string input becomes null and makes Parse throw NullReferenceException.
                return Parse(value as string);
        }

        public static ShapeAndSourceFileValidationStatus Parse(string strValue) {
            // Matching is exact and case-sensitive; any text outside the four names throws
            // InvalidOperationException.
            if (strValue.Equals("Invalid"))
                return ShapeAndSourceFileValidationStatus.Invalid;
            if (strValue.Equals("StillValidating"))
                return ShapeAndSourceFileValidationStatus.StillValidating;
            if (strValue.Equals("Valid"))
                return ShapeAndSourceFileValidationStatus.Valid;
            if (strValue.Equals("NotAccessible"))
                return ShapeAndSourceFileValidationStatus.NotAccessible;
            throw new System.InvalidOperationException("Invalid string value passed!");
           
        }
    }
}
