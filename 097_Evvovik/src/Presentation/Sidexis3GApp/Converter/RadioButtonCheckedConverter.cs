/*
 * Checks a radio button when the bound value equals its converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.Presentation.Sidexis3GApp.Converter
{
    public class RadioButtonCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value.Equals(parameter);

        /// <summary>
        /// Unchecking returns Binding.DoNothing, so the source keeps the value chosen by another
        /// button.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value.Equals(true) ? parameter : Binding.DoNothing;
    }
}
