/*
 * Keeps an IMediaFrameViewModel's Width and Height equal to the actual size of the element the
 * behavior is attached to. Attaching hooks DataContextChanged; when the data context becomes such
 * a view model, the element's SizeChanged is hooked and the current size is pushed at once. Each
 * later resize copies ActualWidth and ActualHeight again.
 */
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows;
using System.Windows.Interactivity;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    /// <summary>
    /// Behavior with which the size of an element is observed. If the size changes the corresponding width and height of
    /// a view model will be updated.
    /// </summary>
    public class ObserveSizeBehavior : Behavior<FrameworkElement>
    {
        #region
        /// <summary>
        /// A data context set before attaching raises no event here, so syncing starts only at the
        /// next data context change.
        /// </summary>
        protected override void OnAttached( )
        {
            this.AssociatedObject.DataContextChanged += new DependencyPropertyChangedEventHandler( FrameworkElementOnDataContextChanged );
        }

        protected override void OnDetaching( )
        {
            this.AssociatedObject.DataContextChanged -= FrameworkElementOnDataContextChanged;
        }

        private void FrameworkElementOnDataContextChanged( object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs )
        {
            var frameworkElement = ( FrameworkElement ) sender;
            if( !( dependencyPropertyChangedEventArgs.OldValue is IMediaFrameViewModel ) )
            {
                frameworkElement.SizeChanged -= this.ElementOnSizeChanged;
            }

            if( dependencyPropertyChangedEventArgs.NewValue is IMediaFrameViewModel newViewModel )
            {
                frameworkElement.SizeChanged += this.ElementOnSizeChanged;

                // Pushed at once because SizeChanged fires only when the size changes, and it may
                // already be final.
                newViewModel.Width = frameworkElement.ActualWidth;
                newViewModel.Height = frameworkElement.ActualHeight;
            }
        }

        private void ElementOnSizeChanged( object sender, System.Windows.SizeChangedEventArgs sizeChangedEventArgs )
        {
            // The view model comes from the current data context, so a resize updates whichever
            // one is bound now.
            if( base.AssociatedObject?.DataContext is IMediaFrameViewModel viewModel )
            {
                viewModel.Width = base.AssociatedObject.ActualWidth;
                viewModel.Height = base.AssociatedObject.ActualHeight;
            }
        }
        #endregion
    }
}
