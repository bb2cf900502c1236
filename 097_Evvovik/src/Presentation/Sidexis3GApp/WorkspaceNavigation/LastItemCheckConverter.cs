/*
 * Tells a multi-binding whether an item is the last entry of an ItemsControl. While any source
 * value is still unresolved it leaves the target untouched; once both resolve it compares
 * references against the final item.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    public class LastItemCheckConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns boolean value indicating whether the bound (first) value
        /// is the last item of the ItemsControl (both parameters).
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return Binding.DoNothing;
            }

            // An unresolved binding source arrives as UnsetValue; Binding.DoNothing keeps the
            // target's current value until every source resolves.
            if (values.Any(value => value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var control = values[0] as ItemsControl;
            var lastItem = values[1];

            // A non-ItemsControl first value, an empty control or a null item all give false
            // rather than DoNothing.
            if (control == null || control.Items.Count < 1 || lastItem == null)
            {
                return false;
            }

            // With items A, B, C the index is 3 - 1 = 2, so only a value that is C itself gives
            // true.
            return control.Items[control.Items.Count - 1] == lastItem;
        }

        /// <summary>
        ///     Not supported
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back not supported");
        }
    }
}
