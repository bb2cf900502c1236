/*
 * Maps a nullable created-on-site flag to a WPF Visibility, so the element is hidden only when the
 * flag is true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaManagement.Converter
{
  [ValueConversion(typeof (bool?), typeof (Visibility))]
  public class WasCreatedOnSiteToVisibilityConverter : IValueConverter
  {
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      // The as cast leaves null and any non-bool value without a value, so they reach the Visible
      // result below.
      bool? nullable = value as bool?;
      if (nullable.HasValue)
      {
        return nullable.Value ? Visibility.Collapsed : Visibility.Visible;
      }
      return Visibility.Visible;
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
