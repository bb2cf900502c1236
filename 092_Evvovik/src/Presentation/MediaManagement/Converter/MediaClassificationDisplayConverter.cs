/*
 * Turns a bound MediaClassificationToDisplay into the text a WPF binding shows, which is its
 * localized name, and offers no conversion back.
 */
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;


using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaManagement.Converter
{
  [ValueConversion(typeof (MediaClassificationToDisplay), typeof (string))]
  public class MediaClassificationDisplayConverter : IValueConverter
  {
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      MediaClassificationToDisplay classificationToDisplay = value as MediaClassificationToDisplay;
      // Null or a value of any other type, such as a plain string, gives an empty string, so the
      // bound text stays blank instead of failing.
      if (classificationToDisplay == null)
        return string.Empty;
      return classificationToDisplay.LocalizedName;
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
