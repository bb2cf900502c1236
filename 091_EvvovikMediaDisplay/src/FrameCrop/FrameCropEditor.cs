/*
 * Lets the user crop a light desk media frame, or resize a placeholder, by dragging four edge
 * thumbs around the adorned element. Class-level handlers send thumb drag events to start, delta
 * and end steps on the editor instance. The start step sizes the crop border and, for a media
 * frame, lays a full-size rendered preview around the element, then records the starting padding
 * and span in _currentOperation. Delta steps only change the border's padding within limits. The
 * end step turns the padding change into signed edge moves, applies them to the model and resets
 * the editor. IsActive is raised while a drag runs and lowered by that reset.
 */
using System;
using VelnoLin.Fundamentals.UI.Controls.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Extensions;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;

using Evvovik.MediaDisplay.Base;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay;

namespace Evvovik.MediaDisplay.FrameCrop
{
    /// <summary>
    /// Displays a visual representation of the
    /// <see cref="VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel.ContentSize"/>
    /// </summary>
    [TemplatePart(Name = "PART_CropBoxBorder", Type = typeof(Border))]
    [TemplatePart(Name = "PART_RightThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_CompleteImage", Type = typeof(Image))]
    [TemplatePart(Name = "PART_CompleteImagePanel", Type = typeof(Panel))]
    [TemplatePart(Name = "PART_LeftThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_TopThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_BottomThumb", Type = typeof(Thumb))]
    public class FrameCropEditor : ElementEditor
    {
        /// <summary>
        /// Registered read-only, so only this class can set IsActive through the key, while outside
        /// code reads it through IsActiveProperty.
        /// </summary>
        internal static readonly DependencyPropertyKey IsActivePropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsActive),
                typeof(bool),
                typeof(FrameCropEditor),
                new PropertyMetadata());

        public static readonly DependencyProperty IsActiveProperty = IsActivePropertyKey.DependencyProperty;

        /// <summary>
        /// Target size handed to the media frame renderer when the full-size crop preview is built;
        /// it defaults to 1024 by 1024.
        /// </summary>
        public static readonly DependencyProperty PreviewSizeProperty = DependencyProperty.Register(
            nameof(PreviewSize),
            typeof(Size),
            typeof(FrameCropEditor),
            new PropertyMetadata(new Size(1024, 1024)));

        /// <summary>
        /// Smallest width and height that the delta step leaves between opposite paddings, so the
        /// crop area never shrinks below 140 by 140.
        /// </summary>
        private readonly Size _minimumSize = new Size(140, 140);
        private Thumb _cropRightThumb;
        private Thumb _cropLeftThumb;
        private Thumb _cropBottomThumb;
        private Thumb _cropTopThumb;
        private Border _cropBoxBorder;

        /// <summary>
        /// Set when a drag starts on a crop thumb and cleared in ResetFrameCropState; the delta and
        /// end steps do nothing while it is null.
        /// </summary>
        private DragOperationInfo _currentOperation;
        private Image _fullSizeCroppingPreview;
        private Panel _fullSizeCroppingPanel;

        /// <summary>
        /// Class handlers receive Thumb drag events bubbling from any thumb inside the editor, not
        /// only the crop thumbs, so each step filters by the originating thumb itself.
        /// </summary>
        static FrameCropEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FrameCropEditor),
                new FrameworkPropertyMetadata(typeof(FrameCropEditor)));

            EventManager.RegisterClassHandler(
                typeof(FrameCropEditor),
                Thumb.DragStartedEvent,
                new DragStartedEventHandler(HandleDragStarted));

            EventManager.RegisterClassHandler(
                typeof(FrameCropEditor),
                Thumb.DragDeltaEvent,
                new DragDeltaEventHandler(HandleDragDelta));

            EventManager.RegisterClassHandler(
                typeof(FrameCropEditor),
                Thumb.DragCompletedEvent,
                new DragCompletedEventHandler(HandleDragCompleted));
        }

        private Image FullSizeCroppingPreview
        {
            get => _fullSizeCroppingPreview;
            set
            {
                if (ReferenceEquals(_fullSizeCroppingPreview, value))
                {
                    return;
                }

                _fullSizeCroppingPreview = value;
            }
        }

        private Panel FullSizeCroppingPanel
        {
            get => _fullSizeCroppingPanel;
            set
            {
                if (ReferenceEquals(_fullSizeCroppingPanel, value))
                {
                    return;
                }

                _fullSizeCroppingPanel = value;
            }
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            private set
            {
                // Shows the dim layer of the enclosing workspace view while a crop is active and
                // hides it afterwards; this runs before the property value itself changes.
                VisualTreeTools.TryFindParent<LightDeskWorkspaceView>(this, null).DimLayerVisibility =
                    value ? Visibility.Visible : Visibility.Hidden;
                SetValue(IsActivePropertyKey, value);
            }
        }

        public Size MinimumSize => _minimumSize;

        public Size PreviewSize
        {
            get => (Size)GetValue(PreviewSizeProperty);
            set => SetValue(PreviewSizeProperty, value);
        }

        /// <summary>
        /// Parts are read with as, so a part that is absent or of another type leaves its field
        /// null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _cropTopThumb = GetTemplateChild("PART_TopThumb") as Thumb;
            _cropBottomThumb = GetTemplateChild("PART_BottomThumb") as Thumb;
            _cropRightThumb = GetTemplateChild("PART_RightThumb") as Thumb;
            _cropLeftThumb = GetTemplateChild("PART_LeftThumb") as Thumb;
            _cropBoxBorder = GetTemplateChild("PART_CropBoxBorder") as Border;
            FullSizeCroppingPreview = GetTemplateChild("PART_CompleteImage") as Image;
            FullSizeCroppingPanel = GetTemplateChild("PART_CompleteImagePanel") as Panel;
        }

        /// <summary>
        /// The sender of a class handler is the editor instance that received the bubbling event,
        /// so the cast picks the editor whose template holds the thumb.
        /// </summary>
        private static void HandleDragDelta(object sender, object args)
        {
            if (sender is FrameCropEditor frameCropEditor)
            {
                frameCropEditor.OnDragChanged(sender, (DragDeltaEventArgs)args);
            }
        }

        private static void HandleDragCompleted(object sender, object args)
        {
            if (sender is FrameCropEditor frameCropEditor)
            {
                frameCropEditor.OnDragEnded((DragCompletedEventArgs)args);
            }
        }

        private static void HandleDragStarted(object sender, object args)
        {
            if (sender is FrameCropEditor frameCropEditor)
            {
                frameCropEditor.OnDragStarted((DragStartedEventArgs)args);
            }
        }

        private void OnDragStarted(DragStartedEventArgs args)
        {
            // We only want to operate if there is no outside drag operation associated with this
            // FrameCropEditor, otherwise we will intercept some drag operations which are supposed to
            // modify for example the panning of an image, the same way a drag with the left mouse
            // button does in the regular framework element container.
            var originatingThumb = args.OriginalSource as Thumb;
            if (originatingThumb != _cropLeftThumb &&
                originatingThumb != _cropRightThumb &&
                originatingThumb != _cropBottomThumb &&
                originatingThumb != _cropTopThumb)
            {
                return;
            }

            // Both preparation paths measure against AdornedElement, and the media frame path
            // casts it to FrameworkElement.
            if (!(AdornedElement is FrameworkElement))
            {
                return;
            }

            // The thumb's DataContext picks the path: a placeholder gets an empty dashed selection
            // box, a light desk media frame gets a rendered preview of its full content, and any
            // other value throws.
            switch (originatingThumb.DataContext)
            {
                case PlaceholderViewModel placeholderViewModel:
                    PrepareForPlaceholderCropping(placeholderViewModel, originatingThumb);
                    break;
                case ILightDeskMediaFrameViewModel lightDeskMediaFrameViewModel:
                    PrepareForLightdeskMediaFrameCropping(lightDeskMediaFrameViewModel.InnerViewModel);
                    break;
                default:
                    throw new ArgumentException(
                        $"DataContext of source FrameWorkElement is not suitable for cropping in the Frame Crop Editor: {originatingThumb.DataContext}");
            }

            // Only starts from one of the four crop thumbs reach this point and are marked
            // handled.
            args.Handled = true;
        }

        private void PrepareForPlaceholderCropping(
            PlaceholderViewModel placeholderViewModel, Thumb draggedThumb)
        {
            // Enlarges the crop box so the placeholder can grow to at least 800 units per axis,
            // with the left and top growth limited by X and Y so the box never reaches past zero.
            // Example: width 300, height 500, X 200, Y 50 give extendRight 500, extendBottom 300,
            // extendLeft -200, extendTop -50, so the border margin becomes (-200, -50, -500,
            // -300).
            double extendRight = Math.Max(800 - placeholderViewModel.Width, 0);
            double extendBottom = Math.Max(800 - placeholderViewModel.Height, 0);
            double extendLeft = -Math.Min(extendRight, placeholderViewModel.X);
            double extendTop = -Math.Min(extendBottom, placeholderViewModel.Y);
            _cropBoxBorder.Margin = new Thickness(
                Math.Min(0, extendLeft),
                Math.Min(0, extendTop),
                Math.Min(0, -extendRight),
                Math.Min(0, -extendBottom));

            // Prepare the full size preview panel to not clip the image dragged by the crop thumbs.
            // e.g. If the image's top border is being dragged over the upper image border, raise
            // the top of the full size panel to the height the image currently exceeds the container,
            // hence prevent clipping the image when it is dragged to the top.
            if (draggedThumb == _cropBottomThumb)
            {
                // Only the dragged side gets an extended panel; top and left use their already
                // negative extend values, bottom and right negate theirs.
                FullSizeCroppingPanel.Margin = new Thickness(0, 0, 0, -extendBottom);
            }
            else if (draggedThumb == _cropRightThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(0, 0, -extendRight, 0);
            }
            else if (draggedThumb == _cropTopThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(0, extendTop, 0, 0);
            }
            else if (draggedThumb == _cropLeftThumb)
            {
                FullSizeCroppingPanel.Margin = new Thickness(extendLeft, 0, 0, 0);
            }

            // Padding equals the outward growth on each side, so the border's inner area still
            // sits exactly over the placeholder: (200, 50, 500, 300) in the example.
            _cropBoxBorder.Padding = new Thickness(
                Math.Max(0, -extendLeft),
                Math.Max(0, -extendTop),
                Math.Max(0, extendRight),
                Math.Max(0, extendBottom));

            // The full span of the border, the placeholder size plus both paddings, so MinimumSize
            // holds during a placeholder drag.
            var maxImageSize = new Size(
                placeholderViewModel.Width + _cropBoxBorder.Padding.Left + _cropBoxBorder.Padding.Right,
                placeholderViewModel.Height + _cropBoxBorder.Padding.Top + _cropBoxBorder.Padding.Bottom);

            // Target and frame view model stay null; the end step treats a null Target as a
            // placeholder crop. In the example the recorded span is 300 + 200 + 500 = 1000 wide.
            _currentOperation = new DragOperationInfo(null, null, _cropBoxBorder.Padding, maxImageSize,
                placeholderViewModel);
            // The panel holds only the selection rectangle added below; ResetFrameCropState
            // removes it again when the thumb's DataContext is a placeholder.
            _fullSizeCroppingPanel.Children.Clear();

            // Use a Rectangle as a selection border, because WPF cannot apply a border directly onto the image.
            var selectionBorder = new Rectangle()
            {
                Fill = Brushes.Black,
                Stroke = Brushes.White,
                StrokeDashArray = new DoubleCollection()
                {
                    4,
                    2
                },
            };
            _fullSizeCroppingPanel.Children.Add(selectionBorder);

            IsActive = true;
        }

        /// <summary>
        /// Renders the full-sized preview image of <paramref name="mediaFrame"/>.
        /// </summary>
        /// <param name="mediaFrame">The media frame to render.</param>
        /// <param name="originalResolution">The original DPI value of the image</param>
        /// <param name="renderedImageDimensions">The dimension of the full-sized preview image.</param>
        private BitmapSource RenderFullSizePreviewImage(
            MediaFrameViewBase mediaFrame,
            double originalResolution,
            FrameState previewRenderingState,
            out Size renderedImageDimensions)
        {
            // The scaling callback returns the ratio of the original resolution to the rendered
            // one, but never less than 0.66.
            VisualScaling method = VisualScaling.Create(
                (visual, rendered) => Math.Max(originalResolution / rendered, .66));

            // RenderToBitmapSource fills resolution and fullSizePreview through the ref
            // parameters; both start empty here.
            double resolution = 0;
            BitmapSource fullSizePreview = null;
            mediaFrame.RenderToBitmapSource(
                previewRenderingState,
                PreviewSize,
                method,
                originalResolution,
                ref resolution,
                ref fullSizePreview);

            // to work with absolute pixel values, we need to scale by the actual dpi of the render task
            var scalingFactorWidth = originalResolution / resolution;
            // Both axes use the same ratio. Example: original 300, rendered 150 gives a factor of
            // 2, so a bitmap 1000 wide yields 500.
            var scalingFactorHeight = originalResolution / resolution;

            renderedImageDimensions = new Size(
                fullSizePreview.Width / scalingFactorWidth,
                fullSizePreview.Height / scalingFactorHeight);

            return fullSizePreview;
        }

        private void PrepareForLightdeskMediaFrameCropping(
            IMediaFrameViewModel frameViewModel)
        {
            // When no view is found for the adorned element, the method returns without setting
            // _currentOperation or IsActive.
            var target = frameViewModel.GetMediaFrameView<MediaFrameViewBase>(AdornedElement);
            if (target is null)
            {
                return;
            }

            var adornedElement = (FrameworkElement)AdornedElement;
            // A NaN Width means the element is auto-sized, so its measured DesiredSize is used
            // instead; the same applies to the height.
            double containerWidth = adornedElement.Width;
            if (double.IsNaN(containerWidth))
            {
                containerWidth = AdornedElement.DesiredSize.Width;
            }

            double containerHeight = adornedElement.Height;
            if (double.IsNaN(containerHeight))
            {
                containerHeight = AdornedElement.DesiredSize.Height;
            }

            Thickness currentPadding;
            Size maxImageSize;

            try
            {
                var model = frameViewModel.Model;
                var panning = model.Panning;
                var contentSize = model.ContentSize;
                double resolution = model.Resolution;

                // The preview is rendered from the frame state adapted with FrameAdaptMode.Blowup,
                // not from the state currently shown.
                var state = AdaptationHelper.ComputeAdaptation(
                    FrameAdaptMode.Blowup,
                    model.GetFrameState(),
                    model.TryGetVisualizationInfo());

                FullSizeCroppingPreview.Source =
                    RenderFullSizePreviewImage(target, resolution, state, out var imagePreviewSize);
                FullSizeCroppingPreview.Stretch = Stretch.Uniform;
                FullSizeCroppingPreview.Width = imagePreviewSize.Width;
                FullSizeCroppingPreview.Height = imagePreviewSize.Height;

                // Vector from the preview's centre to the content's centre: content 400 wide and
                // preview 600 wide give an X offset of -100.
                var centerOffset =
                    new Point(contentSize.Width / 2, contentSize.Height / 2)
                    - new Point(imagePreviewSize.Width / 2, imagePreviewSize.Height / 2);

                // Panning is divided by the resolution to bring it into preview units; with a
                // resolution of zero or below no panning is applied.
                var panningOffset = resolution > 0 ? panning / resolution : new Vector(0, 0);

                var targetPosition = target.TransformToVisual(AdornedElement).Transform(new Point(0, 0));

                // extendLeft and extendTop place the preview's top-left corner relative to the
                // adorned element, subtracting horizontal panning but adding vertical panning.
                // extendRight and extendBottom are how far the preview passes the container's far
                // edges: container 400, preview 600 and extendLeft -100 give extendRight 100.
                double extendLeft = targetPosition.X + centerOffset.X - panningOffset.X;
                double extendTop = targetPosition.Y + centerOffset.Y + panningOffset.Y;
                double extendRight = imagePreviewSize.Width - containerWidth + extendLeft;
                double extendBottom = imagePreviewSize.Height - containerHeight + extendTop;

                // With this margin the panel covers exactly the preview's area, reaching outside
                // the element wherever the preview overhangs.
                FullSizeCroppingPanel.Margin = new Thickness(extendLeft, extendTop, -extendRight, -extendBottom);

                // Only overhangs enlarge the border; a side where the preview lies inside the
                // container keeps margin 0. In the example both horizontal margins are -100.
                double marginLeft = Math.Min(0, extendLeft);
                double marginTop = Math.Min(0, extendTop);
                double marginRight = Math.Min(0, -extendRight);
                double marginBottom = Math.Min(0, -extendBottom);
                _cropBoxBorder.Margin = new Thickness(marginLeft, marginTop, marginRight, marginBottom);

                // Padding cancels the overhang, so the border's inner area starts at the container
                // edges: 100 on each horizontal side in the example.
                currentPadding = new Thickness(-marginLeft, -marginTop, -marginRight, -marginBottom);
                _cropBoxBorder.Padding = currentPadding;

                // Full border span, container plus overhangs, never negative: 400 + 100 + 100 =
                // 600 in the example.
                maxImageSize = new Size(
                    Math.Max(0, containerWidth - _cropBoxBorder.Margin.Left - _cropBoxBorder.Margin.Right),
                    Math.Max(0, containerHeight - _cropBoxBorder.Margin.Top - _cropBoxBorder.Margin.Bottom));
            }
            catch (Exception)
            {
                // If reading the model or rendering throws, a fixed padding of 50 and a 1000 by
                // 1000 span are used; this branch does not set the border margin.
                currentPadding = new Thickness(50);
                _cropBoxBorder.Padding = currentPadding;
                maxImageSize = new Size(1000, 1000);
            }

            // A non-null Target marks a media frame crop for the end step.
            _currentOperation = new DragOperationInfo(target, frameViewModel, currentPadding, maxImageSize, null);

            IsActive = true;
        }

        /// <summary>
        /// Clamps desiredPadding to the range from 0 to maximumPadding, treating a negative maximum
        /// as 0: maximum -20 and desired 30 give 0, maximum 360 and desired 450 give 360.
        /// </summary>
        private static double SanitizePadding(double maximumPadding, double desiredPadding)
        {
            var max = Math.Max(0, maximumPadding);
            var desired = Math.Max(0, desiredPadding);

            return Math.Min(max, desired);
        }

        private void OnDragChanged(object sender, DragDeltaEventArgs e)
        {
            var originatingThumb = e.OriginalSource as Thumb;
            if (_currentOperation is null)
            {
                return;
            }

            // Each thumb changes only its own side. The limit for a side is MaxPadding minus the
            // opposite padding minus MinimumSize, so the inner area keeps at least 140. Example:
            // span 1000 and right padding 500 allow a left padding of at most 360.
            Size maximumPadding;
            var padding = _cropBoxBorder.Padding;
            var leftPadding = padding.Left;
            var rightPadding = padding.Right;
            var bottomPadding = padding.Bottom;
            var topPadding = padding.Top;
            if (originatingThumb == _cropLeftThumb)
            {
                maximumPadding = _currentOperation.MaxPadding;
                var maximumLeftPadding = maximumPadding.Width - rightPadding - MinimumSize.Width;
                // Dragging the left thumb rightward moves the left edge inward, so its padding
                // grows by the change.
                var desiredLeftPadding = leftPadding + e.HorizontalChange;
                leftPadding = SanitizePadding(maximumLeftPadding, desiredLeftPadding);
            }
            else if (originatingThumb == _cropRightThumb)
            {
                maximumPadding = _currentOperation.MaxPadding;
                var maximumRightPadding = maximumPadding.Width - leftPadding - MinimumSize.Width;
                // The sign is reversed on the right: dragging rightward shrinks the right padding
                // and widens the crop area.
                var desiredRightPadding = rightPadding - e.HorizontalChange;
                rightPadding = SanitizePadding(maximumRightPadding, desiredRightPadding);
            }
            else if (originatingThumb == _cropTopThumb)
            {
                maximumPadding = _currentOperation.MaxPadding;
                var maximumTopPadding = maximumPadding.Height - bottomPadding - MinimumSize.Height;
                var desiredTopPadding = topPadding + e.VerticalChange;
                topPadding = SanitizePadding(maximumTopPadding, desiredTopPadding);
            }
            else if (originatingThumb == _cropBottomThumb)
            {
                maximumPadding = _currentOperation.MaxPadding;
                var maximumBottomPadding = maximumPadding.Height - topPadding - MinimumSize.Height;
                var desiredBottomPadding = bottomPadding - e.VerticalChange;
                bottomPadding = SanitizePadding(maximumBottomPadding, desiredBottomPadding);
            }
            else
            {
                // Deltas from any other thumb are left unhandled and keep routing.
                return;
            }

            // Only the border padding changes during the drag; the models are updated when the
            // drag ends.
            _cropBoxBorder.Padding = new Thickness(leftPadding, topPadding, rightPadding, bottomPadding);

            e.Handled = true;
        }

        private void ResetFrameCropState(Thumb draggingThumb)
        {
            // Returns border, preview and panel to their idle state; children are cleared only for
            // placeholders because only the placeholder path adds the selection rectangle.
            _cropBoxBorder.Padding = new Thickness(0);
            _cropBoxBorder.Margin = new Thickness(0);
            _currentOperation = null;
            IsActive = false;
            FullSizeCroppingPreview.Source = null;

            if (draggingThumb?.DataContext is PlaceholderViewModel)
            {
                _fullSizeCroppingPanel.Children.Clear();
            }

            FullSizeCroppingPanel.Margin = new Thickness(0);
        }

        private void OnDragEnded(DragCompletedEventArgs e)
        {
            var originatingThumb = e.OriginalSource as Thumb;
            if (originatingThumb != _cropLeftThumb &&
                originatingThumb != _cropRightThumb &&
                originatingThumb != _cropBottomThumb &&
                originatingThumb != _cropTopThumb)
            {
                return;
            }

            // _currentOperation is set in OnDragStarted; if the start returned early, for example
            // because no target was found, there is nothing to apply.
            if (_currentOperation is null)
            {
                return;
            }

            // Turns padding changes into signed edge moves: left and top are positive when those
            // edges moved inward, right and bottom are positive when those edges moved outward.
            // Example: left padding 200 to 260 gives left 60; right padding 500 to 400 gives right
            // 100.
            double left = _cropBoxBorder.Padding.Left - _currentOperation.InitialPadding.Left;
            double right = -(_cropBoxBorder.Padding.Right - _currentOperation.InitialPadding.Right);
            double top = _cropBoxBorder.Padding.Top - _currentOperation.InitialPadding.Top;
            double bottom = -(_cropBoxBorder.Padding.Bottom - _currentOperation.InitialPadding.Bottom);

            // Only the media frame branch raises ElementEditedEvent; placeholder edits go straight
            // into the model without it.
            if (_currentOperation.Target == null)
            {
                // We are cropping a placeholder,
                // the resulting rectangle is thus stored in the model.
                var phViewModel = _currentOperation.PlaceholderViewModel;
                var model = ((PlaceholderModel)phViewModel.Model);

                // Width changes by right minus left and X by left: width 300 with left 60 and
                // right 100 becomes 340, shifted 60 to the right.
                model.Width = model.Width + (right - left);
                model.Height = model.Height + (bottom - top);
                model.X = model.X + left;
                model.Y = model.Y + top;
            }
            else
            {
                // The media frame model gets the same four signed moves that the placeholder
                // branch applies to its rectangle.
                _currentOperation.Target.Model.Crop(left, top, right, bottom);

                // Upon finishing, trigger an event the editor can listen to
                // so it knows when to commit (saving the state on the undo/redo stack)
                RaiseEvent(new ElementEditedEventArgs(ElementEditedEvent));
            }

            // Reset runs only after the edit is applied, which also lowers IsActive and the dim
            // layer.
            ResetFrameCropState(originatingThumb);

            e.Handled = true;
        }
    }
}
