/*
 * Chooses a style for each item container of an ItemsControl. The container at index 0 gets
 * FirstItemContainerStyle and every other container gets DeviceContainerStyle. Both styles are
 * plain settable properties. When the container or its owning ItemsControl cannot be found, the
 * device style is the fallback.
 */
using Evvovik.Exposure.Client.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Selectors
{
   
    public class ExposureViewGroupStyleSelector : StyleSelector
    {
        private Style deviceContainerStyle;
        private Style firstItemContainerStyle;

        public Style DeviceContainerStyle
        {
            get => deviceContainerStyle;

            set => deviceContainerStyle = value;
        }

        public Style FirstItemContainerStyle
        {
            get => firstItemContainerStyle;

            set => firstItemContainerStyle = value;
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Without a container no index can be found, so the ordinary device style is used.
            if (container == null)
            {
                return DeviceContainerStyle;
            }

            // This is null for a container that does not yet belong to an ItemsControl.
            // IndexFromContainer returns -1 for an unknown container, which also leads to the
            // device style.
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            if (itemsControl == null)
            {
                return DeviceContainerStyle;
            }

            // Index 0 gets the special style, so the first container differs from the rest.
            return itemsControl.ItemContainerGenerator.IndexFromContainer(container) == 0
                ? FirstItemContainerStyle
                : DeviceContainerStyle;
        }
    }
}
