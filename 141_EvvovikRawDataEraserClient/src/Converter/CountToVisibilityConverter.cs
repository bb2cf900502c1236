/*
 * Two WPF converters turn an integer count into Visibility: InvertedCountToVisibilityConverter
 * shows an element only at zero, CountToVisibilityConverter only above zero, and otherwise both
 * return Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.RawDataEraser.Client.Converter
{
    [ValueConversion(typeof(int), typeof(Visibility))]
    public class InvertedCountToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed int, because a null or any other type makes the cast throw.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Zero shows the element; any other count, negatives too, hides it but keeps its
            // layout space.
            return ((int)value == 0) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(int), typeof(Visibility))]
    public class CountToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Negative counts hide the element just as zero does, while a count of 3 gives
            // Visible.
            return ((int)value > 0) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Neither converter converts back, so bindings that use them must stay one-way.
            throw new NotImplementedException();
        }
    }
}
