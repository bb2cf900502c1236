/*
 * Ties a handler to the associated element's Loaded event for as long as the behavior stays
 * attached.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace Evvovik.Presentation.MediaCompare
{
    public class ZoomToFitBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removing the handler stops the element from keeping a reference to this behavior
            // after detach.
            AssociatedObject.Loaded -= OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
