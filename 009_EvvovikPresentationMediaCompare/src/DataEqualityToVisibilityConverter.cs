/*
 * Multi-value converter that turns equality of two bound values into visibility, used to show an
 * element only for one matching item.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaCompare
{
    /// <summary>
    /// Shows an element only when the first two bound values are equal.
    /// </summary>
    public class DataEqualityToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                // With fewer than two values the binding target keeps its current value instead of
                // being hidden.
                return Binding.DoNothing;
            }

            // object.Equals treats two nulls as equal. Hidden, unlike Collapsed, keeps the
            // element's layout space.
            return Equals(values[0], values[1]) ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
