/*
 * Fits a frame's content to its view each time the associated element raises Loaded. It does this
 * by telling the model behind the element's media frame view model to adapt in ToFit mode.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using System.Windows;
using System.Windows.Interactivity;

namespace Evvovik.Presentation.Imaging3D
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
            AssociatedObject.Loaded -= OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be an IMediaFrameViewModel by the time Loaded fires. Any other type
            // makes the cast throw, and null fails at frame.Model.
            var frame = (IMediaFrameViewModel) AssociatedObject.DataContext;
            var model = frame.Model;
            model.Adapt(FrameAdaptMode.ToFit);
        }
    }
}
