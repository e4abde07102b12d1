/*
 * Maps ShapeUpdateStatus to display text for WPF bindings, and through Parse turns a fixed set of
 * texts back into a status.
 */
using System;
using System.Windows.Data;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels {

    [ValueConversion(typeof(ShapeUpdateStatus), typeof(string))]
    public class ShapeUpdateStatusToStringConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only a target type of exactly string is accepted.
            if (targetType != typeof(string))
                throw new InvalidOperationException("The target must be a string!");

            // The cast unboxes value, so a null value or one of another type throws, and an
            // unlisted status throws as well.
            switch ((ShapeUpdateStatus)value) {
                // NoAction yields empty text, so nothing is displayed for it.
                case ShapeUpdateStatus.NoAction: return "";
                case ShapeUpdateStatus.NoAlternative: return "No Alternative";
                case ShapeUpdateStatus.ClickForAction: return "User Action Required";
                case ShapeUpdateStatus.Updating: return "Updating";
                case ShapeUpdateStatus.Updated: return "Updated";
                case ShapeUpdateStatus.Current: return "Current";
                case ShapeUpdateStatus.Locked: return "Locked";
                default: throw new InvalidOperationException("Invalid ShapeUpdateStatus!");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Non-string input becomes null and makes Parse throw NullReferenceException.
            return Parse(value as string);
        }

        public static ShapeUpdateStatus Parse(string strValue) {
            // Each test is an exact, case-sensitive match, and the first match wins; any text not
            // listed below throws InvalidOperationException.
            if (strValue.Equals("No Alternative"))
                return ShapeUpdateStatus.NoAlternative;
            if (strValue.Equals("No Action"))
                return ShapeUpdateStatus.NoAction;
            if (strValue.Equals("Click For Action"))
                return ShapeUpdateStatus.ClickForAction;
            if (strValue.Equals("Updating"))
                return ShapeUpdateStatus.Updating;
            if (strValue.Equals("Updated"))
                return ShapeUpdateStatus.Updated;
            if (strValue.Equals("Current"))
                return ShapeUpdateStatus.Current;
            if (strValue.Equals("Locked"))
                return ShapeUpdateStatus.Locked;
            throw new System.InvalidOperationException("Invalid string value passed!");
        }
    }
}
