/*
 * Shows an element only when there is no unit area and the item count is nonzero. It is a
 * multi-binding converter that takes a bool first and an int second, and any null, unresolved or
 * wrongly sized input collapses the element.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evvovik.Exposure.Client.Converters
{
    public class UnitItemCountToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Visibility.Collapsed;

            if (values.Count() != 2)
                return Visibility.Collapsed;

            if (values.Any(value => value == DependencyProperty.UnsetValue || value == null))
                return Visibility.Collapsed;

            var hasUnitArea = true;

            // A first value that is not a bool keeps the default of true, which collapses the
            // element.
            if (values[0] is bool)
            {
                hasUnitArea = (bool)values[0];
            }

            if (hasUnitArea)
            {
                return Visibility.Collapsed;
            }

            int count = 0;
            // A second value that is not an int leaves count at 0, so inputs (false, 3) give
            // Visible while (false, "3") give Collapsed.
            var itemsCount = values[1] as int?;

            if (itemsCount.HasValue)
            {
                count = itemsCount.Value;
            }

            if (count == 0)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
