/*
 * Tells a multi-binding whether a given item is the first entry of an ItemsControl. The
 * ItemsControl comes first in the binding's values and the candidate item second; it answers false
 * whenever either is missing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation
{
    public class FirstItemCheckConverter : IMultiValueConverter
    {
        public static FirstItemCheckConverter Instance
        {
            // Each read creates a new converter, which is harmless because the class keeps no
            // state.
            get { return new FirstItemCheckConverter(); }
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return false;
            }

            // An unset or non-control first value also ends as false, because the cast below
            // yields null; unresolved bindings never fall back to Binding.DoNothing here.
            if (values[0] == null) return false;

            var control = values[0] as ItemsControl;
            var firstItem = values[1];

            if (control == null || control.Items.Count < 1 || firstItem == null)
            {
                return false;
            }

            // Compares object references, so an equal but distinct copy of the first item gives
            // false.
            return control.Items[0] == firstItem;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
