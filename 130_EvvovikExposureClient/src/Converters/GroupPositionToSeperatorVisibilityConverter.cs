/*
 * Hides the separator of the group that holds the ItemsControl's last item and shows it for every
 * other group. It is a multi-binding converter that takes the control first and the group second.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Evvovik.Exposure.Client.Converters
{
    public class GroupPositionToSeperatorVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;

            // Any unresolved binding source leaves the target unchanged rather than guessing a
            // visibility.
            if (values.Any(value => value == DependencyProperty.UnsetValue))
                return Binding.DoNothing;

            if (values.Length < 2)
                return Binding.DoNothing;

            var group = values[1] as System.Windows.Data.CollectionViewGroup;

            if (group == null)
                return Visibility.Visible;

            var itemsControl = values[0] as ItemsControl;

            if (itemsControl == null)
                return Visibility.Visible;

            if (itemsControl.Items.Count < 1)
                return Visibility.Visible;

            // With items A, B and C split into groups {A, B} and {C}, only the {C} group holds the
            // last item C, so only its separator collapses.
            if (group.Items.Contains(itemsControl.Items[itemsControl.Items.Count - 1]))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
