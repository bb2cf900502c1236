using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Reporting.Converters
{
    /// <summary>
    /// Turns a DateTime into text for bindings and parses it back; every unusable input gives an
    /// empty string one way and null the other, never an exception.
    /// </summary>
    [ValueConversion(typeof (DateTime), typeof (string))]
    public sealed class DateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Exact type match, so a boxed nullable DateTime that has a value still passes, but
            // subclasses or other date types give empty text.
            if (typeof (DateTime) != value.GetType())
            {
                return string.Empty;
            }

            if (typeof (string) != targetType)
            {
                return string.Empty;
            }

            var date = (DateTime) value;
            var format = parameter as string;

            try
            {
                // A blank or whitespace parameter counts as no format, so the culture's general
                // date and time pattern is used.
                if (string.IsNullOrWhiteSpace(format))
                {
                    return date.ToString(culture ?? CultureInfo.CurrentUICulture);
                }

                // Without a culture the format follows the current thread culture, not
                // CurrentUICulture as in the branch above.
                return culture != null ?
                    date.ToString(format, culture) :
                    date.ToString(format);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (typeof (string) != value.GetType())
            {
                return null;
            }

            if (typeof (DateTime) != targetType && typeof (DateTime?) != targetType)
            {
                return null;
            }

            try
            {
                var text = (string) value;
                // Blank input clears the value to null instead of failing to parse.
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }

                // Parsing with the binding culture mirrors Convert, so text written with one
                // culture reads back with the same one.
                var date = culture != null ?
                    System.Convert.ToDateTime(text, culture) :
                    System.Convert.ToDateTime(text);

                return date;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
