/*
 * Turns a bound bool into a new SolidColorBrush for text, black when true and white otherwise, and
 * supports only the forward direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Evvovik.Presentation.Imaging3D.Converter
{
    public class BoolToTextColorConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           // Unboxing means a null or non-bool value throws here instead of falling back to white.
           var  boolValue = (bool)value;
           var brush = new SolidColorBrush(Color.FromRgb(255,255,255));
            if (boolValue)
            {
                brush.Color = Color.FromRgb(0, 0, 0);
            }

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way, since any write-back ends in this
            // exception.
            throw new NotSupportedException();
        }


        #endregion
    }
}
