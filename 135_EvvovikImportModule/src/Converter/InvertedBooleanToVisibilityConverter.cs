/*
 * The inverse of the Boolean-to-Visibility mapping, in one direction only: false shows the
 * element, while true or null collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.ImportModule.Converter
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null is treated as hidden, not as false. A non-null value that is not a Boolean
            // throws on the unboxing cast.
            if (value != null && !(Boolean)value)
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
