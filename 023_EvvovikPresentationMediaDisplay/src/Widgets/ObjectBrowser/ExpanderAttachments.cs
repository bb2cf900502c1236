/*
 * Defines an attached boolean IsExpandable that any element can carry, read and written through
 * the static accessors, with true as the value wherever it is not set.
 */
using System.Windows;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser
{
	public class ExpanderAttachments
	{
		/// <summary>
		/// The private constructor means the class is never instantiated and only hosts static
		/// members.
		/// </summary>
		private ExpanderAttachments() { }

		public static readonly DependencyProperty IsExpandableProperty =
			DependencyProperty.RegisterAttached(
				"IsExpandable", typeof(bool), typeof(ExpanderAttachments), new UIPropertyMetadata(true));

		public static bool GetIsExpandable(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsExpandableProperty);
		}

		public static void SetIsExpandable(DependencyObject obj, bool value)
		{
			obj.SetValue(IsExpandableProperty, value);
		}
	}
}
