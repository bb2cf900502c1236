using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.VolumeAdjustment.Tools
{
  /// <summary>
  /// The focus point objects context contains X and Y values in mm, but we need to map these to things like zoom (that just needs the Y) or the translation
  /// control (pan) which needs pixel values.  That's what this converter does for us.
  /// </summary>
  public class FocusPointInCanvasToSliderValueConverter : IValueConverter
  {
    /// <summary>
    /// Keeps the last X seen so ConvertBack can rebuild a full Point; this state ties one instance
    /// to one binding.
    /// </summary>
    private double _xValue = double.NaN;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == DependencyProperty.UnsetValue)
      {
        return Binding.DoNothing;
      }
      else if (value is Point)
      {
        var point = (Point)value;
        this._xValue = point.X;
        // Only Y is sent to the control; X is cached above.
        return point.Y;
      }

      return Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == DependencyProperty.UnsetValue)
      {
        return Binding.DoNothing;
      }
      else if (value is double)
      {
        // Before any forward conversion X is NaN, so 0 is used instead.
        var xValue = !double.IsNaN(this._xValue) ? this._xValue : 0d;
        return new Point(xValue, (double)value);
      }

      return Binding.DoNothing;
    }
  }
}
