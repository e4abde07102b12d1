/*
 * Maps a binding's converter parameter to a right margin the width of the system vertical scroll
 * bar. "PositiveRight" gives a positive right inset and "NegativeRight" a negative one of the same
 * size; any other parameter gives null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    public class EverythingToThicknessConverter : IValueConverter
    {
    public static string positiveRight
    {
      get { return "PositiveRight"; }
    }

    public static string negativeRight
    {
      get { return "NegativeRight"; }
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      try
      {
        if (string.Compare((string) parameter, positiveRight) == 0)
        {
          return new Thickness(0, 0,  1 * SystemParameters.VerticalScrollBarWidth, 0);
        }
        if (string.Compare((string) parameter, negativeRight) == 0)
        {
          return new Thickness(0, 0, -1 * SystemParameters.VerticalScrollBarWidth, 0);
        }
      }
      catch (Exception)
      {
        
      }
      // A parameter that matches neither name ends here, and so does one that is not a string,
      // because the failed cast is caught and ignored.
      Console.WriteLine("Default");
      return null;
      }

    // No need to implement converting back on a one-way binding
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return "";
    }
    }
}
