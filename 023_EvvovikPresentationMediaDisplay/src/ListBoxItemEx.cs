using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// The left-button-down override is empty and never calls the base, so a left click does not
    /// select the item through the ListBoxItem handling.
    /// </summary>
    public class ListBoxItemEx : ListBoxItem
    {
        /// <summary>
        /// Handler for the MouseLeftButtonDown event of the ListBoxItem.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
