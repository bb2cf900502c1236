/*
 * Once the attached DocumentViewer has loaded, wraps it in a DocumentViewerInteractionContext and
 * assigns that to the Model of the viewer's PrintMediaViewModel data context, when the Model is an
 * IInteractionContextTarget<PrintPreviewAction>. The Loaded handler is subscribed on attach and
 * removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Evvovik.Reporting;
using Evvovik.Reporting.Contracts;

namespace Evvovik.Presentation.Export.Print.Behaviors
{
    public class AddDocumentViewerInteractionContext : Behavior<DocumentViewer>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectLoaded;
        }

        protected override void OnDetaching()
        {
            // Unsubscribing keeps a detached behavior from assigning contexts on later loads.
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
            base.OnDetaching();
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, for example after re-parenting, and each time a new context
            // replaces the previous one.
            AssociatedObject.DataContext.InvokeIfTypeIs<PrintMediaViewModel>(vm =>
            {
                vm.Model.InvokeIfTypeIs<IInteractionContextTarget<PrintPreviewAction>>(m =>
                {
                    m.InteractionContext = new DocumentViewerInteractionContext(AssociatedObject);    
                });
            });
        }
    }
}
