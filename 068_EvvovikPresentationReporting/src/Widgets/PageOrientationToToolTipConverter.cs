/*
 * A one-way WPF value converter that maps a PageOrientation value to one of three tooltip strings,
 * set through its properties. Null, unset and non-PageOrientation inputs return Binding.DoNothing,
 * so the target keeps its current tooltip.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Printing.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
  [ValueConversion(sourceType: typeof(PageOrientation), targetType: typeof(string))]
  public class PageOrientationToToolTipConverter : IValueConverter
  {
    public string PortraitToolTip { get; set; }
    public string LandScapeToolTip { get; set; }
    public string AutoImageToolTip { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return Binding.DoNothing;

      if (value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      if (!(value is PageOrientation))
        return Binding.DoNothing;

      switch ((PageOrientation) value)
      {
        case PageOrientation.Auto:
          return AutoImageToolTip;
        case PageOrientation.Landscape:
          return LandScapeToolTip;
        case PageOrientation.Portrait:
          return PortraitToolTip;
        // Unlike the image converter, an undefined orientation value returns null rather than
        // falling back to the Auto entry.
        default:
          return null;
      }
    }

    /// <summary>
    /// The converter works only in one-way bindings; writing back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException("Conversion Back not supported");
    }
  }
}
