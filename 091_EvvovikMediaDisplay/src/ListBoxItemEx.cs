using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.MediaDisplay
{
	public class ListBoxItemEx : ListBoxItem
	{
		/// <summary>
		/// The base handler is not called, so a left press neither selects this item nor moves
		/// focus to it.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Eat the left button event that might cause a selection change
		}
	}
}
