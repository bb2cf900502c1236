/*
 * A one-way WPF value converter that maps a PageOrientation value to one of three brushes, set
 * through its properties. Any input that is not a PageOrientation returns Binding.DoNothing, which
 * leaves the bound target at its current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Printing.Contracts;
using System.Windows.Media;

namespace Evvovik.Presentation.Reporting.Widgets
{
  [ValueConversion(sourceType: typeof(PageOrientation), targetType: typeof(Brush))]
  public class PageOrientationToImageSourceConverter : IValueConverter
  {
    public Brush AutoImageSource { get; set; }

    public Brush LandScapeImageSource { get; set; }

    public Brush PortraitImageSource { get; set; }
    
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Null, an unset dependency property value and values of other types are all treated the
      // same way: the binding does not update.
      if (value == null)
        return Binding.DoNothing;

      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      if (!(value is PageOrientation))
        return Binding.DoNothing;

      switch ((PageOrientation) value)
      {
        case PageOrientation.Auto:
          return AutoImageSource;
        case PageOrientation.Landscape:
          return LandScapeImageSource;
        case PageOrientation.Portrait:
          return PortraitImageSource;
        // An enum value outside the three named cases, such as an integer cast to PageOrientation,
        // falls back to the Auto brush.
        default:
          return AutoImageSource;
      }
    }

    /// <summary>
    /// Converting back is not supported, so the converter only works in one-way bindings.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
