/*
 * Attaches a HelpString property to any WPF DependencyObject and hands that string to
 * BofaddinImports.OFCUI_ShowHelp when help is shown for an element.
 */
using System;
using System.Windows;

namespace Talrotro.Util.Help
{
    public static class HelpProvider
    {
        #region DependencyProperties

        private static readonly DependencyProperty HelpStringProperty = 
            DependencyProperty.RegisterAttached("HelpString", typeof(String), typeof(HelpProvider));

        #endregion

        #region public methods

        /// <summary>
        /// Passes null when the element has no HelpString set, since the property is registered
        /// without a default value.
        /// </summary>
        public static void ShowHelp(DependencyObject sender)
        {
            BofaddinImports.OFCUI_ShowHelp(GetHelpString(sender));
        }

        public static String GetHelpString(DependencyObject obj)
        {
            return (String) obj.GetValue(HelpStringProperty);
        }

        public static void SetHelpString(DependencyObject obj, String value)
        {
            obj.SetValue(HelpStringProperty, value);
        }

        #endregion
    }
}
