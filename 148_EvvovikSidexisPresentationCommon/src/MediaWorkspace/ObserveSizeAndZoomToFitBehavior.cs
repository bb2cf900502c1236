/*
 * Keeps a media frame view model's Width and Height in step with the element the behavior is
 * attached to. It also zooms the frame to fit on the first size change that happens while no
 * restore has been applied. When the data context becomes a frame view model, the behavior pushes
 * the element's current actual size and starts listening to SizeChanged. Each size change copies
 * the size again and may trigger the one-time zoom.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows;
using System.Windows.Interactivity;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class ObserveSizeAndZoomToFitBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// This is set after the first zoom-to-fit and never reset, so later resizes or new data
        /// contexts on this behavior instance do not zoom again.
        /// </summary>
        private bool _zoomToFitApplied;

        public ObserveSizeAndZoomToFitBehavior()
        {
            _zoomToFitApplied = false;
        }

        protected override void OnAttached()
        {
            AssociatedObject.DataContextChanged += FrameworkElementOnDataContextChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= FrameworkElementOnDataContextChanged;
        }

        private void FrameworkElementOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var element = (FrameworkElement)sender;

            var oldViewModel = dependencyPropertyChangedEventArgs.OldValue as IMediaFrameViewModel;
            if (oldViewModel == null)
            {
                element.SizeChanged -= ElementOnSizeChanged;
            }

            var newViewModel = dependencyPropertyChangedEventArgs.NewValue as IMediaFrameViewModel;
            if (newViewModel != null)
            {
                element.SizeChanged += ElementOnSizeChanged;
                newViewModel.Width = element.ActualWidth;
                newViewModel.Height = element.ActualHeight;
            }
        }

        private void ElementOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // The data context is read again instead of being captured, so the size goes to
            // whichever view model is current.
            var viewModel = AssociatedObject?.DataContext as IMediaFrameViewModel;
            if (viewModel == null)
                return;

            viewModel.Width = AssociatedObject.ActualWidth;
            viewModel.Height = AssociatedObject.ActualHeight;

            // A restored frame keeps its view. The flag isn't set on this path, so a later resize
            // after IsRestoreApplied turns false can still zoom once.
            if (viewModel.Model.IsRestoreApplied)
                return;

            if (!_zoomToFitApplied)
            {
                viewModel.Model.Adapt(FrameAdaptMode.ZoomToFit);
                _zoomToFitApplied = true;
            }
        }
    }
}
