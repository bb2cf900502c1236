/*
 * Lets the user crop a media frame, or move and resize a placeholder, by dragging four edge thumbs
 * of a templated crop box. Class handlers send thumb drag start, delta and completion to instance
 * methods in that order. Drag start extends the crop border outward with a margin and pulls its
 * inner edges back with an equal padding, so the inner area starts on the current element. It then
 * shows a rendered preview or a dashed rectangle, stores a DragOperationInfo and sets IsActive.
 * Each delta changes one side of the padding, and completion turns the padding change into crop
 * offsets and resets the state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Presentation.MediaDisplay.Base;
using Evvovik.Presentation.MediaDisplay.Contracts;

namespace Evvovik.Presentation.MediaDisplay.FrameCrop
{
    [TemplatePart(Name = "PART_CompleteImage", Type = typeof(Image))]
    [TemplatePart(Name = "PART_CompleteImagePanel", Type = typeof(Panel))]
    [TemplatePart(Name = "PART_CropBoxBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RightThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_LeftThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_BottomThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_TopThumb", Type = typeof(Thumb))]
    public class FrameCropEditor : ElementEditor
    {
        /// <summary>
        /// Class handlers catch the Thumb drag events that bubble up from the template's thumbs, so
        /// no per-thumb wiring is needed after OnApplyTemplate. Each handler forwards to the
        /// matching instance method.
        /// </summary>
        static FrameCropEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FrameCropEditor), new FrameworkPropertyMetadata(typeof(FrameCropEditor)));
            EventManager.RegisterClassHandler(typeof(FrameCropEditor), Thumb.DragStartedEvent, new DragStartedEventHandler(HandleDragStarted));
            EventManager.RegisterClassHandler(typeof(FrameCropEditor), Thumb.DragCompletedEvent, new DragCompletedEventHandler(HandleDragCompleted));
            EventManager.RegisterClassHandler(typeof(FrameCropEditor), Thumb.DragDeltaEvent, new DragDeltaEventHandler(HandleDragDelta));
        }

        /// <summary>
        /// These values cap how far a placeholder's crop box can grow. A placeholder 300 wide can
        /// extend by at most 800 - 300 = 500.
        /// </summary>
        private const double MAX_PLACEHOLDER_WIDTH = 800d;
        private const double MAX_PLACEHOLDER_HEIGHT = 800d;

        private Thumb _cropRightThumb;
        private Thumb _cropLeftThumb;
        private Thumb _cropBottomThumb;
        private Thumb _cropTopThumb;

        private Image FullSizeCroppingPreview { get; set; }
        private Panel FullSizeCroppingPanel { get; set; }
        private Border _cropBoxBorder;
        /// <summary>
        /// A drag start sets this and completion clears it. Delta and completion do nothing while
        /// it is null, for example when no frame view was found.
        /// </summary>
        private DragOperationInfo _currentOperation;
        internal static readonly DependencyPropertyKey IsActivePropertyKey = DependencyProperty.RegisterReadOnly("IsActive", typeof(bool), typeof(FrameCropEditor), new PropertyMetadata());
        public static readonly DependencyProperty IsActiveProperty = IsActivePropertyKey.DependencyProperty;
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            // Besides storing the value, the setter shows or hides the dim layer of the enclosing
            // LightDeskWorkspaceView, so the workspace is dimmed only while a crop is active.
            private set
            {
                var mediaFrameEditor = VisualTreeTools.TryFindParent<LightDeskWorkspaceView>(this);
                mediaFrameEditor.DimLayerVisibility = value ? Visibility.Visible : Visibility.Hidden;
                SetValue(IsActivePropertyKey, value);
            }
        }
        /// <summary>
        /// This is the smallest inner crop area allowed while dragging, 10 by 10 by default.
        /// OnDragChanged enforces it through its padding caps.
        /// </summary>
        public static readonly DependencyProperty MinimumSizeProperty = DependencyProperty.Register("MinimumSize", typeof(Size), typeof(FrameCropEditor), new PropertyMetadata(new Size(10, 10)));
        public Size MinimumSize
        {
            get => (Size)GetValue(MinimumSizeProperty);
            set => SetValue(MinimumSizeProperty, value);
        }
        /// <summary>
        /// This size is passed to the frame renderer as the target size of the preview bitmap.
        /// </summary>
        public static readonly DependencyProperty PreviewSizeProperty = DependencyProperty.Register("PreviewSize", typeof(Size), typeof(FrameCropEditor), new PropertyMetadata(new Size(1024, 1024)));
        public Size PreviewSize
        {
            get => (Size)GetValue(PreviewSizeProperty);
            set => SetValue(PreviewSizeProperty, value);
        }

        /// <summary>
        /// The parts are fetched with `as`, so a part that is missing or has another type leaves
        /// the field null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            FullSizeCroppingPreview = GetTemplateChild("PART_CompleteImage") as Image;
            FullSizeCroppingPanel = GetTemplateChild("PART_CompleteImagePanel") as Panel;
            _cropBoxBorder = GetTemplateChild("PART_CropBoxBorder") as Border;
            _cropRightThumb = GetTemplateChild("PART_RightThumb") as Thumb;
            _cropLeftThumb = GetTemplateChild("PART_LeftThumb") as Thumb;
            _cropBottomThumb = GetTemplateChild("PART_BottomThumb") as Thumb;
            _cropTopThumb = GetTemplateChild("PART_TopThumb") as Thumb;
        }

        private static void HandleDragDelta(object sender, DragDeltaEventArgs args)
        {
            (sender as FrameCropEditor)?.OnDragChanged(sender, args);
        }
        private static void HandleDragCompleted(object sender, DragCompletedEventArgs args)
        {
            (sender as FrameCropEditor)?.OnDragEnded(args);
        }
        private static void HandleDragStarted(object sender, DragStartedEventArgs args)
        {
            (sender as FrameCropEditor)?.OnDragStarted(args);
        }


        private void OnDragStarted(DragStartedEventArgs args)
        {
            var draggedThumb = args.OriginalSource as Thumb;


            // Drag events from any other thumb inside the template also bubble here, and only the
            // four crop thumbs start an operation.
            if (draggedThumb != _cropRightThumb &&
                draggedThumb != _cropLeftThumb &&
                draggedThumb != _cropBottomThumb &&
                draggedThumb != _cropTopThumb)
                return;

            if (!(AdornedElement is FrameworkElement))
                return;

            // The thumb's DataContext chooses the mode: a placeholder or a light desk frame. Any
            // other DataContext throws an ArgumentException.
            if (draggedThumb.DataContext is PlaceholderViewModel)
            {
                PrepareForPlaceholderCropping((PlaceholderViewModel) draggedThumb.DataContext, draggedThumb);
            }
            else if (draggedThumb.DataContext is ILightDeskMediaFrameViewModel)
            {
                var imageFrameViewModel = ((ILightDeskMediaFrameViewModel) draggedThumb.DataContext).InnerViewModel;

                PrepareForLightdeskMediaFrameCropping(imageFrameViewModel);
            }
            else
            {
                throw new ArgumentException("DataContext of source FrameWorkElement is not suitable for cropping in the Frame Crop Editor: " + draggedThumb.DataContext.ToString());
            }

            args.Handled = true;
        }

        private void PrepareForPlaceholderCropping(PlaceholderViewModel placeholderViewModel, Thumb draggedThumb)
        {
            // Example: a placeholder at X 100 and 300 wide gives maximumWidthOffset 500,
            // leftOffset -100, a border margin of -100 left and -500 right, and a padding of 100
            // left and 500 right.
            double maximumWidthOffset = Math.Max(MAX_PLACEHOLDER_WIDTH - placeholderViewModel.Width, 0);
            double maximumHeightOffset = Math.Max(MAX_PLACEHOLDER_HEIGHT - placeholderViewModel.Height, 0);

            // Leftward and upward growth is capped by both the remaining size and the position.
            // With X 100 the box can grow left by only 100, so it never passes x = 0.
            double leftOffset = -Math.Min(maximumWidthOffset, placeholderViewModel.X);
            double topOffset = -Math.Min(maximumHeightOffset, placeholderViewModel.Y);

            // Translate once to offset into the positive coordinte space if neccesary
            _cropBoxBorder.Margin = new Thickness(Math.Min(0, leftOffset), Math.Min(0, topOffset), Math.Min(0, -maximumWidthOffset), Math.Min(0, -maximumHeightOffset));
            // The padding mirrors the margin, so the inner area sits exactly on the placeholder
            // while the outer border already spans the largest reachable area.
            _cropBoxBorder.Padding = new Thickness(Math.Max(0, -leftOffset), Math.Max(0, -topOffset), Math.Max(0, maximumWidthOffset), Math.Max(0, maximumHeightOffset));

            // MaxPadding is the full span of the border, the placeholder size plus both paddings,
            // so MinimumSize holds during a placeholder drag.
            _currentOperation = new DragOperationInfo(null, null,
                _cropBoxBorder.Padding,
                new Size(placeholderViewModel.Width + _cropBoxBorder.Padding.Left + _cropBoxBorder.Padding.Right,
                    placeholderViewModel.Height + _cropBoxBorder.Padding.Top + _cropBoxBorder.Padding.Bottom),
                placeholderViewModel);

            // Placeholders have no image, so a dashed black rectangle is drawn in the preview
            // panel instead.
            FullSizeCroppingPanel.Children.Clear();
            var placeholderRect = new Rectangle() { Fill = Brushes.Black , Stroke = Brushes.White, StrokeDashArray = new DoubleCollection() { 4, 2 } };
            FullSizeCroppingPanel.Children.Add(placeholderRect);

            // Only the panel side of the dragged thumb is shifted outward, by the same offset as
            // the border on that side.
            if (draggedThumb == _cropLeftThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(leftOffset, 0, 0, 0);
            }
            else if (draggedThumb == _cropTopThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(0, topOffset, 0, 0);
            }
            else if (draggedThumb == _cropRightThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(0, 0, -maximumWidthOffset, 0);
            }
            else if (draggedThumb == _cropBottomThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(0, 0, 0, -maximumHeightOffset);
            }

            IsActive = true;
        }

        private BitmapSource RenderFullSizePreviewImage(MediaFrameViewBase mediaFrame, double originalResolution, VelnoLin.Tools.Types.FrameState previewRenderingState, out Size renderedImageDimensions)
        {
            // The scaling callback is the ratio of the original to the render resolution, never
            // below 0.66.
            var visualScaling = VisualScaling.Create((renderSize, renderResolution) => Math.Max(originalResolution / renderResolution, 0.66));

            // Render preview image
            {
                mediaFrame.RenderToBitmapSource(previewRenderingState, PreviewSize, visualScaling, originalResolution, out var actualRenderingResolution, out var previewImage);

                // The preview's pixel size is converted back by the ratio of resolutions. With
                // originalResolution 2 and an actual resolution of 1, a 1024-wide image is
                // reported as 512.
                var scaleFactor = originalResolution / actualRenderingResolution;

                var correctedWidth = previewImage.Width / scaleFactor;
                var correctedHeight = previewImage.Height / scaleFactor;

                renderedImageDimensions = new Size(correctedWidth, correctedHeight);
                return previewImage;
            }
        }

        private void PrepareForLightdeskMediaFrameCropping(VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel frameViewModel)
        {
            // If no MediaFrameViewBase under AdornedElement has this DataContext, neither
            // _currentOperation nor IsActive is set, so the following deltas and completion are
            // ignored.
            var mediaFrameView = VisualTreeTools.FindChildByDataContext<MediaFrameViewBase>(AdornedElement, frameViewModel);
            if (mediaFrameView == null)
                return;

            var frameworkElement = (FrameworkElement) AdornedElement;
            double oldWidth = frameworkElement.Width;

            // An auto-sized element has a NaN Width or Height, so its measured DesiredSize is used
            // instead.
            if (double.IsNaN(oldWidth))
                oldWidth = AdornedElement.DesiredSize.Width;

            double oldHeight = frameworkElement.Height;
            if (double.IsNaN(oldHeight))
                oldHeight = AdornedElement.DesiredSize.Height;

            Thickness frameAreaPadding;
            Size canvasMaximumResizedSize;

            try
            {
                var frameModel = ((IViewModel<IMediaFrameModel>) frameViewModel).Model;
                var panning = frameModel.Panning;
                var contentSize = frameModel.ContentSize;
                var originalResolution = frameModel.Resolution;
                // The preview is rendered in the GrowInPaint adaptation of the frame's current
                // state rather than in the state as it is.
                var previewRenderingState = AdaptationHelper.ComputeAdaptation(FrameAdaptMode.GrowInPaint, frameModel.GetFrameState(), frameModel.TryGetVisualizationInfo());

                // Render preview image
                var previewImage = RenderFullSizePreviewImage(mediaFrameView, originalResolution, previewRenderingState, out Size frameDimensionsInPreview);
                // The image is sized to the corrected dimensions, not the bitmap's pixel size, so
                // it lines up with the frame in the editor.
                FullSizeCroppingPreview.Source = previewImage;
                FullSizeCroppingPreview.Stretch = Stretch.Uniform;
                FullSizeCroppingPreview.Width = frameDimensionsInPreview.Width;
                FullSizeCroppingPreview.Height = frameDimensionsInPreview.Height;

                var frameCenterInPreview = new Point(frameDimensionsInPreview.Width / 2, frameDimensionsInPreview.Height / 2);


                // Calculate the needed transformation for the preview panel.
                // The logic is the following:
                // First, we find the panelization offset from the original frame: It is calculated here as the difference from the center of the full size rendered image prior applying the panning
                // transformation to the positon in which the same center lies after the pan was applied.
                var viewportOriginOfFrame = new Point(contentSize.Width / 2, contentSize.Height / 2);
                // Example: content 800 by 600 and a preview 1000 by 700 give a panelization offset
                // of (-100, -50).
                var panelizationOffset = viewportOriginOfFrame - frameCenterInPreview;

                // A resolution of zero or less yields a zero vector instead of a division.
                var panningOffsetInPreview = originalResolution > 0 ? panning / originalResolution : new Vector(0, 0);

                var scaledFrameUpperLeftCornerInEditor = mediaFrameView.TransformToVisual(AdornedElement).Transform(new Point(0, 0));
                double left = scaledFrameUpperLeftCornerInEditor.X + panelizationOffset.X - panningOffsetInPreview.X;
                // The panning offset is subtracted on X but added on Y.
                double top = scaledFrameUpperLeftCornerInEditor.Y + panelizationOffset.Y + panningOffsetInPreview.Y;
                // Right and bottom are chosen so the panel's size equals the preview size. With
                // oldWidth 400, a preview 600 wide and left -50, right is 150, and the margin
                // (-50, …, -150) gives 400 + 50 + 150 = 600.
                double right = frameDimensionsInPreview.Width - oldWidth + left;
                double bottom = frameDimensionsInPreview.Height - oldHeight + top;
                FullSizeCroppingPanel.Margin = new Thickness(left, top, -right, -bottom);

                // We might need to translate the whole cropping editor to keep all coordinate values positive, because if FrameworkElements are translated below their origin at (0,0) they cannot be dragged anymore.
                // This is compensated by adding the same offset to the padding of the overall cropping editor.
                var framePosition = new Point(left, top);
                // Only the negative parts of the position are kept.
                var offsetPosition = new Point(Math.Min(0, framePosition.X), Math.Min(0, framePosition.Y));

                var framePositionWhereFrameBackgdrounIsVisible = new Point(offsetPosition.X, offsetPosition.Y);
                // Only the part of the preview that extends past the element's right or bottom
                // edge becomes a negative margin, so these components are zero or less.
                var cropTargetDimensions = new Vector(Math.Min(0, -right), Math.Min(0, -bottom));
                _cropBoxBorder.Margin = new Thickness(framePositionWhereFrameBackgdrounIsVisible.X, framePositionWhereFrameBackgdrounIsVisible.Y, cropTargetDimensions.X, cropTargetDimensions.Y);

                // The outer tranlation is reversed on the inner edges to shift its bounds beyond the bounds of the viewport when dragging
                frameAreaPadding = new Thickness(-framePositionWhereFrameBackgdrounIsVisible.X, -framePositionWhereFrameBackgdrounIsVisible.Y, -cropTargetDimensions.X, -cropTargetDimensions.Y);
                _cropBoxBorder.Padding = frameAreaPadding;

                // Subtracting the non-positive margins gives the full outer span of the crop
                // border: the element size plus each outward extension. OnDragChanged uses this
                // span as the budget for padding plus MinimumSize.
                canvasMaximumResizedSize = new Size( 
                    Math.Max(0, oldWidth - _cropBoxBorder.Margin.Left - _cropBoxBorder.Margin.Right),
                    Math.Max(0, oldHeight - _cropBoxBorder.Margin.Top - _cropBoxBorder.Margin.Bottom)
                );
            }
            catch (Exception)
            {
                // Fallback in case of there being no image source, so the UI part stays responsive
                frameAreaPadding = new Thickness(50, 50, 50, 50);
                // With 50 padding on each side, each thumb can move outward by up to 50 before the
                // padding reaches zero.
                _cropBoxBorder.Padding = frameAreaPadding;
                canvasMaximumResizedSize = new Size(1000, 1000);
            }

            // A null placeholder marks this as a frame operation, and OnDragEnded branches on
            // Target to apply the result.
            _currentOperation = new DragOperationInfo(frameViewModel, mediaFrameView, frameAreaPadding, canvasMaximumResizedSize, null);

            IsActive = true;
        }

        /// <summary>
        /// Clamps the desired padding into the range from zero to the maximum, with a negative
        /// maximum treated as zero. For example, (-5, 20) gives 0 and (30, 20) gives 20.
        /// </summary>
        private static double SanitizePadding(double maximumPadding, double desiredPadding)
        {
            double maximumSafePadding = Math.Max(0, maximumPadding);
            double actualPadding = Math.Max(0, desiredPadding);
            return Math.Min(maximumSafePadding, actualPadding);
        }

        private void OnDragChanged(object sender, DragDeltaEventArgs e)
        {
            var draggedThumb = e.OriginalSource as Thumb;

            if (draggedThumb != _cropRightThumb &&
                draggedThumb != _cropLeftThumb &&
                draggedThumb != _cropBottomThumb &&
                draggedThumb != _cropTopThumb)
                return;

            if (_currentOperation == null)
                return;

            // All four sides are read, but only the side of the dragged thumb changes. The cap for
            // that side uses the opposite side's current padding.
            double paddingLeft = _cropBoxBorder.Padding.Left;
            double paddingRight = _cropBoxBorder.Padding.Right;
            double paddingTop = _cropBoxBorder.Padding.Top;
            double paddingBottom = _cropBoxBorder.Padding.Bottom;

            double padding;

            if (draggedThumb == _cropRightThumb)
            {
                // Dragging right (a positive HorizontalChange) lowers the right padding, which
                // widens the inner area. Example: a span of 900, left padding 100 and a minimum of
                // 10 cap the right padding at 790, so at least 10 stays inside.
                double maxPadding = _currentOperation.MaxPadding.Width - paddingLeft - MinimumSize.Width;
                padding = paddingRight - e.HorizontalChange;
                paddingRight = SanitizePadding(maxPadding, padding);
            }
            else if (draggedThumb == _cropLeftThumb)
            {
                double maxPadding = _currentOperation.MaxPadding.Width - paddingRight - MinimumSize.Width;
                // On the left thumb a positive change raises the padding, which moves the left
                // inner edge right and narrows the area.
                padding = paddingLeft + e.HorizontalChange;
                paddingLeft = SanitizePadding(maxPadding, padding);
            }
            else if (draggedThumb == _cropBottomThumb)
            {
                double maxPadding = _currentOperation.MaxPadding.Height - paddingTop - MinimumSize.Height;
                // The bottom edge works like the right edge, on VerticalChange and the height
                // span.
                padding = paddingBottom - e.VerticalChange;
                paddingBottom = SanitizePadding(maxPadding, padding);
            }
            else if (draggedThumb == _cropTopThumb)
            {
                double maxPadding = _currentOperation.MaxPadding.Height - paddingBottom - MinimumSize.Height;
                // The top edge works like the left edge, on VerticalChange and the height span.
                padding = paddingTop + e.VerticalChange;
                paddingTop = SanitizePadding(maxPadding, padding);
            }

            // Only the padding changes during a drag; the border's margin stays as set when the
            // drag started.
            _cropBoxBorder.Padding = new Thickness(paddingLeft, paddingTop, paddingRight, paddingBottom);
            e.Handled = true;
        }

        /// <summary>
        /// Returns the border and panel to zero margin and padding, clears the operation and
        /// IsActive, and drops the preview image. The panel's children are cleared only for a
        /// placeholder drag, the only path that adds one.
        /// </summary>
        private void ResetFrameCropState(Thumb draggingThumb)
        {
            // Inactivate bar after crop
            this._cropBoxBorder.Padding = new Thickness(0);
            _cropBoxBorder.Margin = new Thickness(0);
            this._currentOperation = null;
            IsActive = false;

            FullSizeCroppingPreview.Source = null;
            if (draggingThumb?.DataContext is PlaceholderViewModel)
                FullSizeCroppingPanel.Children.Clear();

            FullSizeCroppingPanel.Margin = new Thickness(0);
        }

        private void OnDragEnded(DragCompletedEventArgs e)
        {
            var draggedThumb = e.OriginalSource as Thumb;

            if (draggedThumb != _cropRightThumb &&
                draggedThumb != _cropLeftThumb &&
                draggedThumb != _cropBottomThumb &&
                draggedThumb != _cropTopThumb)
                return;


            if (_currentOperation == null)
                return;

            // Left and top are padding increases, so a positive value moves that edge inward.
            // Right and bottom are negated decreases, so a positive value moves that edge outward.
            // Example: left padding going from 100 to 60 gives cropLeft -40.
            double cropLeft = _cropBoxBorder.Padding.Left - _currentOperation.InitialPadding.Left;
            double cropRight = -(_cropBoxBorder.Padding.Right - _currentOperation.InitialPadding.Right);
            double cropTop = _cropBoxBorder.Padding.Top - _currentOperation.InitialPadding.Top;
            double cropBottom = -(_cropBoxBorder.Padding.Bottom - _currentOperation.InitialPadding.Bottom);

            // A frame operation passes the four offsets to the frame model's Crop and raises the
            // bubbling ElementEdited event. A placeholder operation changes the placeholder model
            // directly and raises no event.
            if (_currentOperation.Target != null)
            {
                ((IViewModel<IMediaFrameModel>) _currentOperation.Target).Model.Crop(cropLeft, cropTop, cropRight, cropBottom);
                RaiseEvent(new ElementEditedEventArgs(ElementEditedEvent));
            }
            else
            {
                // Example: cropLeft -40 and cropRight 50 widen the placeholder by 90 and move X
                // left by 40.
                _currentOperation.PlaceholderViewModel.Model.Width += (cropRight - cropLeft);
                _currentOperation.PlaceholderViewModel.Model.Height += (cropBottom - cropTop);

                _currentOperation.PlaceholderViewModel.Model.X += cropLeft;
                _currentOperation.PlaceholderViewModel.Model.Y += cropTop;

            }

            // The state is reset only after the offsets are computed, because resetting sets the
            // padding they read to zero.
            ResetFrameCropState(draggedThumb);

            e.Handled = true;
        }
    }

    /// <summary>
    /// A snapshot of one drag, filled in at drag start. Target is set for a frame operation and
    /// PlaceholderViewModel for a placeholder one. MaxPadding holds the initialCanvasSize, the full
    /// outer span of the crop border.
    /// </summary>
    internal sealed class DragOperationInfo
    {
        public DragOperationInfo(
            VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel target,
            VelnoLin.Presentation.Scenes3D.ViewportScenes.Base.MediaFrameViewBase viewport,
            Thickness initialPadding,
            Size initialCanvasSize, PlaceholderViewModel placeholderViewModel)
        {
            Target = target;
            Viewport = viewport;
            InitialPadding = initialPadding;
            MaxPadding = initialCanvasSize;
            PlaceholderViewModel = placeholderViewModel;
        }

        public MediaFrameViewBase Viewport { get; }
        public VelnoLin.Presentation.Model.Contracts.MediaFrame.IMediaFrameViewModel Target { get; }
        public Thickness InitialPadding { get; }
        public Size MaxPadding { get; }

        public PlaceholderViewModel PlaceholderViewModel { get; }
    }
}
