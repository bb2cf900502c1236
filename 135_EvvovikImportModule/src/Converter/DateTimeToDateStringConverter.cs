/*
 * Formats a DateTime binding value as a short date string for display, in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.ImportModule.Converter
{
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class DateTimeToDateStringConverter : IValueConverter
    {
        public Object Convert (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var realDate = (DateTime)value;
                // ToShortDateString follows the current thread culture, not the culture argument,
                // so the date pattern does not follow the binding's language.
                return realDate.ToShortDateString();
            }

            // Null or non-DateTime input yields an empty string instead of failing.
            return String.Empty;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
