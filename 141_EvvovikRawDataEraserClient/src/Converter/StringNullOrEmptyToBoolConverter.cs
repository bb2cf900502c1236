/*
 * A binding converter that yields true when the bound value is null or an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.RawDataEraser.Client.Converter
{
    public class StringNullOrEmptyToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value, such as an int, becomes null through the as-cast and so also
            // returns true.
            return string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
