// Stand-in for the viewport scene base of the 3D scene views: the real views render the frame's
// content in a WPF Viewport3D with the platform's renderer. This one shows a plain (empty)
// Viewport3D and keeps the frame's view model in step with the view: its size, and the mouse
// input it hands to the frame's interactors. Its "rendering" is the layout pass of the viewport:
// FinishedRendering is raised after each one.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base
{
    /// <summary>
    /// The base of the views of one media frame. The frame's view model is the DataContext.
    /// </summary>
    public class MediaFrameViewBase : UserControl
    {
        public MediaFrameViewBase()
        {
            Viewport = new Viewport3D { ClipToBounds = true };
            Content = Viewport;
            Focusable = true;
            SizeChanged += OnSizeChanged;
            Viewport.LayoutUpdated += (sender, e) => FinishedRendering?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised after the scene was drawn anew.</summary>
        public event EventHandler FinishedRendering;

        /// <summary>The viewport the scene is shown in.</summary>
        public Viewport3D Viewport { get; }

        /// <summary>The view model of the frame shown (the DataContext).</summary>
        public IMediaFrameViewModel ViewModel => DataContext as IMediaFrameViewModel;

        /// <summary>
        /// Renders this view into a bitmap of about <paramref name="desiredSize"/> pixels for the frame
        /// shown in <paramref name="state"/>; <paramref name="resolution"/> receives the content units
        /// per pixel of the bitmap (the state's resolution divided by the scaling factor).
        /// </summary>
        public void RenderToBitmapSource(FrameState state, Size desiredSize, VisualScaling scaling, double originalResolution,
            ref double resolution, ref BitmapSource bitmap)
        {
            var renderResolution = state.Resolution > 0 ? state.Resolution : originalResolution;
            var factor = scaling.GetScalingFactor(desiredSize, renderResolution);
            var width = Math.Max(1, (int)Math.Ceiling(desiredSize.Width));
            var height = Math.Max(1, (int)Math.Ceiling(desiredSize.Height));

            var target = new RenderTargetBitmap(width, height, 96 * factor, 96 * factor, PixelFormats.Pbgra32);
            target.Render(this);
            target.Freeze();

            bitmap = target;
            resolution = renderResolution / factor;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!e.Handled && ViewModel is MediaFrameViewModelBase viewModel)
                e.Handled = viewModel.HandleMouseWheel(e.GetPosition(this), e.Delta);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && ViewModel is MediaFrameViewModelBase viewModel)
                e.Handled = viewModel.HandleMouseLeftButtonDown(e.GetPosition(this), e.ClickCount);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var viewModel = ViewModel;
            if (viewModel == null || e.NewSize.Width <= 0 || e.NewSize.Height <= 0)
                return;

            viewModel.Width = e.NewSize.Width;
            viewModel.Height = e.NewSize.Height;
        }
    }
}
