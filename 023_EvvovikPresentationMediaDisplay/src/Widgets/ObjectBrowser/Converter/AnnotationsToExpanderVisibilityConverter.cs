/*
 * Turns an integer count into expander visibility: above zero shows it, zero or negative collapses
 * it, e.g. 3 gives Visible and 0 gives Collapsed; conversion back is refused.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Converter
{
    /// <summary>
    /// "Hides whole Annotation-Tag in the ObjectBrowser, if there isn't any Annotation-Tag"
    /// </summary>
    public class AnnotationsToExpanderVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the target's current visibility unchanged for null or
            // non-integer input.
            if (!(value is int)) return Binding.DoNothing;

            Visibility result = Visibility.Collapsed;
            
            if ((int) value>0)
            {
                result = Visibility.Visible;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Two way binding not supported.");
        }
    }
}
