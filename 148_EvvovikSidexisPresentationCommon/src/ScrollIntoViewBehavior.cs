/*
 * Keeps a ListBox scrolled to its selected item when the behavior attaches, whenever the selection
 * changes and whenever the list becomes visible. Handlers are hooked on attach and removed on
 * detach.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows;


namespace Evvovik.Sidexis.Presentation.Common
{
    public sealed class ScrollIntoViewBehavior : Behavior<ListBox>
    {
	    protected override void OnAttached()
	    {
		    AssociatedObject.SelectionChanged += HandleSelectionChanged;
		    AssociatedObject.IsVisibleChanged += HandleIsVisibleChanged;
		    
		    // A hidden list is scrolled later by the visibility handler, once it becomes visible.
		    if (AssociatedObject.IsVisible)
		    {
			    AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
		    }
	    }

	    protected override void OnDetaching()
	    {
		    AssociatedObject.SelectionChanged -= HandleSelectionChanged;
		    AssociatedObject.IsVisibleChanged -= HandleIsVisibleChanged;
	    }

	    private static void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
	    {
		    // AddedItems is empty when items are only deselected. When several items are added,
		    // the first one is scrolled to.
		    if (e.AddedItems.Count > 0)
		    {
			    ((ListBox)sender).ScrollIntoView(e.AddedItems[0]);
		    }
	    }

	    private static void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	    {
		    if (ReferenceEquals(UIElement.IsVisibleProperty, e.Property) && (true.Equals(e.NewValue)))
		    {
			    ((ListBox)sender).ScrollIntoView(((ListBox)sender).SelectedItem);
		    }
	    }
    }
}
