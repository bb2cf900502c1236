/*
 * Maps a Boolean binding value to WPF Visibility in one direction only: true shows the element,
 * while false or null collapses it so it takes no layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.ImportModule.Converter
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public Object Convert (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result;

            // The null check comes first because unboxing null would throw. A non-null value of
            // another type still throws InvalidCastException on the cast.
            if (value != null && (Boolean)value)
            {
                result = Visibility.Visible;
            }
            else
            {
                result = Visibility.Collapsed;
            }

            return result;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
