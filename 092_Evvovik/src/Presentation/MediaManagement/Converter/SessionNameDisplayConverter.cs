/*
 * Shows a session's name in a WPF binding and puts a localized untitled title in its place when no
 * name is given.
 */
using Evvovik.Sidexis.Common.Resources.Properties;


using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaManagement.Converter
{
  [ValueConversion(typeof (string), typeof (Visibility))]
  public class SessionNameDisplayConverter : IValueConverter
  {
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      string sessionName = value as string;
      // Null, an empty string or a non-string value all fall back to Resources.Title_Untitled,
      // while a non-empty string passes through unchanged.
      return !string.IsNullOrEmpty(sessionName) ? value : Resources.Title_Untitled;
    }

    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      return null;
    }
  }
}
