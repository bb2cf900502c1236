using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Zooms a media frame: each notch of the mouse wheel zooms in (forward) or out (backward) by
    /// <see cref="ZoomStep"/>, keeping the content under the mouse where it is; a double click fits
    /// the region of interest to the frame. The region is what <c>roiProvider</c> gives for the
    /// frame (content units, e.g. one region shared by several frames); without one (or an empty
    /// one) the whole content is fitted.
    /// </summary>
    public class InteractorZoom : InteractorBase
    {
        /// <summary>The zoom factor of one notch of the mouse wheel.</summary>
        public const double ZoomStep = 1.1;

        private const int WheelNotch = 120;

        private readonly Func<IMediaFrameModel> _frame;
        private readonly Func<IMediaFrameModel, Rect> _roiProvider;

        /// <summary>Zooms <paramref name="frame"/>.</summary>
        public InteractorZoom(PriorityInfo priority, IMediaFrameModel frame, Func<IMediaFrameModel, Rect> roiProvider = null)
            : base(priority)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            _frame = () => frame;
            _roiProvider = roiProvider;
        }

        /// <summary>Zooms the model <paramref name="frameViewModel"/> shows at the time of each input.</summary>
        public InteractorZoom(PriorityInfo priority, IMediaFrameViewModel frameViewModel, Func<IMediaFrameModel, Rect> roiProvider = null)
            : base(priority)
        {
            if (frameViewModel == null)
                throw new ArgumentNullException(nameof(frameViewModel));

            _frame = () => frameViewModel.Model;
            _roiProvider = roiProvider;
        }

        /// <summary>The frame zoomed; null while the view model shows none.</summary>
        public IMediaFrameModel Frame => _frame();

        public override bool OnMouseWheel(Point position, int delta)
        {
            var frame = Frame;
            if (frame == null || delta == 0)
                return false;

            ZoomAt(frame, Math.Pow(ZoomStep, (double)delta / WheelNotch), position);
            return true;
        }

        public override bool OnMouseLeftButtonDown(Point position, int clickCount)
        {
            var frame = Frame;
            if (frame == null || clickCount != 2)
                return false;

            ZoomToRoi(frame);
            return true;
        }

        /// <summary>Zooms <paramref name="frame"/> by <paramref name="zoomFactor"/> about <paramref name="zoomCenter"/> (frame pixels), within the frame's bounds.</summary>
        public static void ZoomAt(IMediaFrameModel frame, double zoomFactor, Point zoomCenter)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            frame.BoundedZoomAt(zoomFactor, zoomCenter);
        }

        /// <summary>
        /// Shows the region of interest as large as the frame allows, centred; without a region the
        /// whole content, centred.
        /// </summary>
        public void ZoomToRoi(IMediaFrameModel frame)
        {
            var roi = _roiProvider?.Invoke(frame) ?? Rect.Empty;
            if (roi.IsEmpty || roi.Width <= 0 || roi.Height <= 0 || frame.Width <= 0 || frame.Height <= 0)
            {
                frame.Adapt(FrameAdaptMode.BestFit);
                return;
            }

            // Resolution is content units per frame pixel; it falls as the zoom rises.
            var wantedResolution = Math.Max(roi.Width / frame.Width, roi.Height / frame.Height);
            frame.SetBoundedZoom(frame.Zoom * frame.Resolution / wantedResolution);

            var roiCenter = new Point(roi.X + roi.Width / 2, roi.Y + roi.Height / 2);
            var frameCenter = new Point(frame.Width / 2, frame.Height / 2);
            frame.SetBoundedPanning(frame.Panning + (frameCenter - frame.ContentToFrame(roiCenter)));
        }
    }
}
