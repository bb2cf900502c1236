/*
 * Returns one '$'-separated segment of a string, chosen by a zero-based index in the converter
 * parameter. A missing string or parameter, or an index past the last segment, yields an empty
 * string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CustomBootstrapper.Converter
{
    public class StringSplitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringValue = value as string;
            string stringParameter = parameter as string;
            if (stringValue != null && stringParameter != null)
            {
                // int.Parse throws on a non-numeric parameter. Example: "a$b$c" with "1" gives
                // "b"; with "3" it gives "".
                int index = int.Parse(stringParameter);
                string[] strParts = stringValue.Split(new char[] {'$'});

                return index < strParts.Length
                    ? strParts[index]
                    : string.Empty;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
