/*
 * Turns a LinkState into display text for WPF bindings, and through Parse turns a fixed set of
 * texts back into a LinkState.
 */
using System;
using System.Windows.Data;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels {

    /// <summary>
    /// The attribute declares the source and target types to WPF; Convert still checks the target
    /// type at run time.
    /// </summary>
    [ValueConversion(typeof(LinkState), typeof(string))]
    public class LinkStateToStringConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only a target type of exactly string is accepted; any other type throws.
            if (targetType != typeof(string))
                throw new InvalidOperationException("The target must be a string!");

            // The cast unboxes value, so a null value or one of another type throws before any
            // case is tried.
            switch ((LinkState)value) {
                case LinkState.BrokenLink: return "Broken Link";
                case LinkState.ChangedTo: return "Changed To";
                case LinkState.CurrentLink: return "Current Link";
                case LinkState.NewerSourcesFound: return "Newer Sources Found";
                case LinkState.NotCurrent: return "Not Current";
                case LinkState.OpenWorkbook: return "Open Workbook";
                case LinkState.DealMavenReady: return "3rd-Party Shape(DealMaven)";
                case LinkState.DealMavenBroken: return "Broken Link (3rd-Party)";
                case LinkState.DealMavenConverted: return "3rd-Party Converted";
                case LinkState.GroupedShape: return "Group Unsupported";
                // An unlisted state gets this fallback text rather than an exception.
                default: return "Unkown LinkState!";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A value that is not a string becomes null here, and calling Equals on it inside
            // Parse throws NullReferenceException.
            return Parse(value as string);
        }

        public static LinkState Parse(string strValue) {
            // Matching is exact and case-sensitive, and the first match wins; any text not listed
            // throws InvalidOperationException.
            if (strValue.Equals("Broken Link"))
                return LinkState.BrokenLink;
            if (strValue.Equals("Changed To"))
                return LinkState.ChangedTo;
            if (strValue.Equals("Current Link"))
                return LinkState.CurrentLink;
            if (strValue.Equals("Newer Sources Found"))
                return LinkState.NewerSourcesFound;
            if (strValue.Equals("Not Current"))
                return LinkState.NotCurrent;
            if (strValue.Equals("Open Workbook"))
                return LinkState.OpenWorkbook;
            if (strValue.Equals("DealMaven Ready"))
                return LinkState.DealMavenReady;
            if (strValue.Equals("DealMaven Broken"))
                return LinkState.DealMavenBroken;
            if (strValue.Equals("DealMaven Converted"))
                return LinkState.DealMavenConverted;
            if (strValue.Equals("Grouped Shape"))
                return LinkState.GroupedShape;
            throw new System.InvalidOperationException("Invalid string value passed!");
        }
    }
}
