using System.Windows;
using System.Windows.Controls;
using Evvovik.Presentation.MediaDisplay.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// This class selects the <see cref="System.Windows.Style"/> to be applied to the underlying <see cref="ListBoxItem"/>s of the <see cref="ILightDeskViewModel"/> to display its elements by the view.
    /// </summary>
    public class LightDeskWorkspaceItemContainerStyleSelector : StyleSelector
    {
        public Style PlaceholderStyle { get; set; }

        public Style LightDeskItemStyle { get; set; }

        /// <summary>
        /// Placeholders get PlaceholderStyle. Every other item, null included, gets
        /// LightDeskItemStyle.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            switch (item)
            {
                case PlaceholderViewModel _:
                    return PlaceholderStyle;
                default:
                    return LightDeskItemStyle;
            }
        }
    }
}
