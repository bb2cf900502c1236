/*
 * Attaches to a DocumentViewer and, once the viewer has loaded, gives the model behind its
 * DataContext a DocumentViewerInteractionContext built around that viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting;
using Evvovik.Presentation.Reporting.Contracts;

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
            base.OnDetaching();
            // Unsubscribing keeps the handler from assigning contexts after the behavior is
            // removed.
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
        }

        /// <summary>
        /// Runs on every Loaded raise, so a viewer loaded again gets a new context. The DataContext
        /// is passed through InvokeIfTypeIs as IPrintMediaViewModel, and its Model as
        /// IInteractionContextTarget&lt;PrintPreviewAction&gt;, before the context is assigned.
        /// </summary>
        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.DataContext.InvokeIfTypeIs<IPrintMediaViewModel>(
                vm => vm.Model.InvokeIfTypeIs<IInteractionContextTarget<PrintPreviewAction>>(
                    m => m.InteractionContext = new DocumentViewerInteractionContext(AssociatedObject)));
        }
    }
}
