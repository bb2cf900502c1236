using System;
using System.Globalization;
using System.Timers;
using System.Windows.Data;

namespace Evvovik.Presentation.Reporting.Converters
{
    /// <summary>
    /// Converts a <see cref="DateTime"/> to a <see cref="string"/>
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public sealed class DateTimeToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="DateTime"/> to a string value.
        /// </summary>
        /// <param name="value">The value to convert to a <see cref="string"/>.</param>
        /// <param name="targetType">Has to be a <see cref="string"/>.</param>
        /// <param name="parameter"><see cref="string"/> format determining the transformation.</param>
        /// <param name="culture"></param>
        /// <returns>String value of <see cref="DateTime"/></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Nullable or boxed other types and any non-string target produce an empty string
            // instead of an exception.
            if (value == null
                || typeof(DateTime) != value.GetType()
                || typeof(string) != targetType)
            {
                return string.Empty;
            }

            var convertedValue = (DateTime)value;
            var format = parameter as string;

            try
            {
                // Without a format, the binding culture is used, or else the UI culture; with a
                // format but no culture, ToString(format) uses the current thread culture.
                return string.IsNullOrWhiteSpace(format)
                ? culture != null
                    ? convertedValue.ToString(culture)
                    : convertedValue.ToString(CultureInfo.CurrentUICulture)
                : culture != null
                    ? convertedValue.ToString(format, culture)
                    : convertedValue.ToString(format);
            }
            catch (Exception)
            {
                // A bad format string throws FormatException; it is shown as empty text instead.
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts a <see cref="string"/> to a <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="value">The value to convert to a <see cref="DateTime"/>.</param>
        /// <param name="targetType">Has to be a <see cref="DateTime"/> or a nullable <see cref="DateTime"/>.</param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>DateTime value of string</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning null for a DateTime target makes the binding report a conversion failure
            // rather than writing a value.
            if (value == null
                || typeof(string) != value.GetType()
                || (typeof(DateTime) != targetType && typeof(DateTime?) != targetType))
            {
                return null;
            }

            var convertedValue = (string)value;

            // Blank input is treated as no value, not parsed.
            if (string.IsNullOrWhiteSpace(convertedValue))
            {
                return null;
            }

            try
            {
                // Parses with the binding culture when given, so the text should match the culture
                // it was formatted with.
                return culture != null
                    ? System.Convert.ToDateTime(convertedValue, culture)
                    : System.Convert.ToDateTime(convertedValue);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
