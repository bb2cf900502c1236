/*
 * Makes the view the user clicks or scrolls in the current media frame of the bound layout. It
 * listens to tunnelling preview events, so selection happens before inner controls handle the
 * input, and it does not mark them handled.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.Imaging3D.Contracts;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Evvovik.Presentation.Imaging3D
{
    public class SelectCurrentImagingMediaFrameBehavior : Behavior<FrameworkElement>
    {

        /// <summary>
        /// Registered through a helper that takes the property from the lambda, backing the Layout
        /// wrapper below.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            DependencyPropertyUtil.Register<IImaging3DLayoutViewModel, SelectCurrentImagingMediaFrameBehavior>(i => i.Layout);

        public IImaging3DLayoutViewModel Layout
        {
            get => (IImaging3DLayoutViewModel)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseDown += AssociatedObjectPreviewMouseDown;
            AssociatedObject.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= AssociatedObjectPreviewMouseDown;
            AssociatedObject.PreviewMouseWheel -= AssociatedObjectPreviewMouseWheel;
        }

        private void AssociatedObjectPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            SetCurrentMediaFrame();
        }

        private void AssociatedObjectPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SetCurrentMediaFrame();
        }

        private void SetCurrentMediaFrame()
        {
            // If the element's DataContext is not an IMediaFrameViewModel, the current frame is
            // set to null. Layout must be bound before any input arrives.
            Layout.CurrentMediaFrame = AssociatedObject.GetValueOrDefault(i => i.DataContext, null) as IMediaFrameViewModel;
        }
    }
}
