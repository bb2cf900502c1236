/*
 * One-way converter that shows an element only when the bound value, turned into a string, has
 * non-whitespace text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.Sidexis3GApp.Converter
{
    internal class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string stringValue = System.Convert.ToString(value);
            // Hidden rather than Collapsed keeps the element's layout space. A null value converts
            // to an empty string, so it is hidden.
            return string.IsNullOrWhiteSpace(stringValue) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
