/*
 * A two-way WPF value converter that negates a Boolean, so a bound flag can drive a property
 * needing its opposite.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.ImportModule.Converter
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class BooleanInverterConverter : IValueConverter
    {
        public Object Convert (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Boolean)
                return !(Boolean)value;

            // Null and non-Boolean values, such as an unset binding value, end here with an
            // ArgumentException.
            throw new ArgumentException("Invalid type");
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is Boolean)
                return !(Boolean)value;

            throw new ArgumentException("Invalid type");
        }
    }
}
