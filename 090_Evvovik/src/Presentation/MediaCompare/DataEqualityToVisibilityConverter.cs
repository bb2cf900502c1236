using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.MediaCompare
{
    public class DataEqualityToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than two values there is nothing to compare, so the target keeps its
            // value.
            if(values == null || values.Length < 2)
                return Binding.DoNothing;

            // Compares by value equality, so two equal boxed values such as 1 and 1 count as equal
            // and give Visible.
            return Equals(values[0], values[1]) ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
