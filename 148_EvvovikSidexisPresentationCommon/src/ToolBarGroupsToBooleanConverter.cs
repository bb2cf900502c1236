/*
 * Tells whether a toolbar group is followed by another group in its toolbar item's grouped view.
 * It returns false for the last group, when there is only one group, or when either value is
 * missing. Conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelnoLin.Shell.Widgets;

namespace Evvovik.Sidexis.Presentation.Common
{
    public class ToolBarGroupsToBooleanConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or too few values leave the target unchanged rather than forcing false.
            if (values == null) return Binding.DoNothing;
            if (values.Length < 2) return Binding.DoNothing;

            var group = values[0] as CollectionViewGroup;
            var toolbarItemViewModel = values[1] as WidgetToolbarItemViewModel;
            if (toolbarItemViewModel == null)
                return false;
            if (group == null)
                return false;
            if (toolbarItemViewModel.ToolbarItemsView.Groups.Count <= 1)
                return false;

            // With three groups, indices 0 and 1 give true, while index 2 reaches Count - 1 and
            // gives false.
            if (toolbarItemViewModel.ToolbarItemsView.Groups.IndexOf(group)
                >= toolbarItemViewModel.ToolbarItemsView.Groups.Count - 1)
            {
                return false;
            }
            
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Two way binding not supported.");
        }

        #endregion
    }
}
