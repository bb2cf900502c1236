using System.Windows;
using System.Windows.Controls;

namespace Evvovik.MediaDisplay
{
	/// <summary>
	/// Used to apply a Style to a container, based on the data type of the item
	/// Placeholder items get a different container style than light desk items.
	/// </summary>
	public class LightDeskWorkspaceItemContainerStyleSelector : StyleSelector
    {
        /// <summary>
        /// Any item that is not a PlaceholderViewModel, null included, gets LightDeskItemStyle. If
        /// the matching property was never set, null is returned and the container keeps its
        /// default style.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is PlaceholderViewModel)
                return PlaceholderStyle;
            else
                return LightDeskItemStyle;
        }

        /// <summary>
        /// Plain fields with no change notification, so assign both styles before the list builds
        /// its containers.
        /// </summary>
        Style _placeholderStyle;
        public Style PlaceholderStyle
        {
            get { return _placeholderStyle; }
            set
            {
                _placeholderStyle = value;
            }
        }

        Style _lightDeskItemStyle;
        public Style LightDeskItemStyle
        {
            get { return _lightDeskItemStyle; }
            set
            {
                _lightDeskItemStyle = value;
            }
        }
    }
}
