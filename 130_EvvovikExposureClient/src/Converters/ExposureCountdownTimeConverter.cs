/*
 * Turns a nullable int countdown into text and back. A null value shows as an empty string, and
 * text that does not parse becomes null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.Exposure.Client.Converters
{
    [ValueConversion(typeof(int?), typeof(string))]
    internal sealed class ExposureCountdownTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Falls back to the current UI culture when the binding supplies none.
            return System.Convert.ToString(value ?? string.Empty, culture ?? CultureInfo.CurrentUICulture);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var unseätzt = value as string;
            int? cnvrtd;
            // TryParse here uses the current culture, not the binding's culture: "12" gives 12,
            // while "" or "abc" gives null.
            if (unseätzt != null && int.TryParse(unseätzt, out var result))
            {
                cnvrtd = result;
            }
            else
            {
                cnvrtd = default(int?);
            }
            return cnvrtd;
        }
    }
}
