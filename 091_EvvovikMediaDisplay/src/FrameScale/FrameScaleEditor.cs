/*
 * Resizes an adorned element by dragging one of two bottom-corner thumbs, keeping the aspect ratio
 * and enforcing a minimum size. Drag events from the thumbs are caught by class-level handlers and
 * routed to instance methods. DragStarted records the starting sizes and position in a
 * DragOperationInfo held in _currentDragOp. Each DragDelta computes a new size from that record,
 * writes size and position back to the view model, and raises ElementEditedEvent. DragCompleted
 * clears the record, so the start, delta and completed events must arrive in that order.
 */
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.MediaDisplay.Base;
using Evvovik.MediaDisplay.Contracts;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Evvovik.MediaDisplay.FrameScale
{
    [TemplatePart(Name = "PART_RightBottomThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_LeftBottomThumb", Type = typeof(Thumb))]
    public partial class FrameScaleEditor : ElementEditor
    {
        #region Fields

        /// <summary>
        /// Fixed at 140 by 140 in the constructor; the width bounds the requested width in
        /// DragDelta and the height is enforced in GetSizeForWidth.
        /// </summary>
        private readonly Size _minimumSize;
        /// <summary>
        /// Non-null only between a thumb's DragStarted and DragCompleted; DragDelta does nothing to
        /// the size while it is null.
        /// </summary>
        private DragOperationInfo _currentDragOp;
        /// <summary>
        /// PART_RightBottomThumb
        /// </summary>
        private Thumb _rightBottomThumb;
        /// <summary>
        /// PART_LeftBottomThumb
        /// </summary>
        private Thumb _leftBottomThumb;

        #endregion

        #region Construction

        static FrameScaleEditor()
        {
            // Class handlers catch the thumbs' bubbling drag events on every FrameScaleEditor
            // instance without subscribing to each thumb.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FrameScaleEditor),
               new FrameworkPropertyMetadata(typeof(FrameScaleEditor)));
            EventManager.RegisterClassHandler(typeof(FrameScaleEditor),
                Thumb.DragStartedEvent,
                new DragStartedEventHandler(HandleDragStarted));
            EventManager.RegisterClassHandler(typeof(FrameScaleEditor),
                Thumb.DragDeltaEvent,
                new DragDeltaEventHandler(HandleDragDelta));
            EventManager.RegisterClassHandler(typeof(FrameScaleEditor),
                Thumb.DragCompletedEvent,
                new DragCompletedEventHandler(HandleDragCompleted));
        }

        /// <summary>
        /// Minimum size constructor
        /// </summary>
        public FrameScaleEditor()
            : base()
        {
            _minimumSize = new Size(140d, 140d);
        }
        #endregion

        #region Properties
        public Size MinimumSize => _minimumSize;
        #endregion
        #region Public methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either part is null if the template lacks it or it is not a Thumb; the drag handlers
            // then ignore that corner.
            _rightBottomThumb = this.GetTemplateChild("PART_RightBottomThumb") as Thumb;
            _leftBottomThumb = this.GetTemplateChild("PART_LeftBottomThumb") as Thumb;
        }

        #endregion

        #region Static event handlers

        private static void HandleDragDelta(object sender, EventArgs args)
        {
            var scaleEditor = sender as FrameScaleEditor;
            // Each handler is registered for one event type only, so the cast of args to that
            // event's argument type matches.
            if (sender is FrameScaleEditor)
                scaleEditor.DragDelta(sender, (DragDeltaEventArgs)args);
        }

        private static void HandleDragCompleted(object sender, EventArgs args)
        {
            var scaleEditor = sender as FrameScaleEditor;
            if (sender is FrameScaleEditor)
                scaleEditor.DragCompleted(sender, (DragCompletedEventArgs)args);
        }

        private static void HandleDragStarted(object sender, EventArgs args)
        {
            var scaleEditor = sender as FrameScaleEditor;
            if (sender is FrameScaleEditor)
                scaleEditor.DragStarted(sender, (DragStartedEventArgs)args);
        }

        #endregion

        #region Event handlers

        private void DragStarted(object sender, DragStartedEventArgs args)
        {
            // A second start while an operation is active is ignored; the record is reset only
            // when one of the two thumbs completes its drag.
            if (_currentDragOp != null) { return; }
            if (!(AdornedElement is FrameworkElement)) { return; }

            var dragThumb = args.OriginalSource as Thumb;
            if (dragThumb == null) { return; }
            if (dragThumb != _leftBottomThumb && dragThumb != _rightBottomThumb) { return; }

            PlaceholderViewModel baseColorViewModel = dragThumb.DataContext as PlaceholderViewModel;

            // For a placeholder, canvas and control sizes are both the rendered size, so the
            // border GetSizeForWidth removes and adds back is zero.
            if (baseColorViewModel != null)
            {
                _currentDragOp = new DragOperationInfo(
                    baseColorViewModel, AdornedElement.RenderSize,
                    AdornedElement.RenderSize,
                    new Point(baseColorViewModel.X, baseColorViewModel.Y));
            }
            else
            {
                // Any DataContext that is not a PlaceholderViewModel is cast directly, so a
                // DataContext of another type throws here.
                var mediaFrameViewModel = ((ILightDeskMediaFrameViewModel)dragThumb.DataContext).InnerViewModel;
                _currentDragOp = new DragOperationInfo(
                    mediaFrameViewModel, mediaFrameViewModel.Model.ContentSize,
                    AdornedElement.RenderSize,
                    new Point(mediaFrameViewModel.X, mediaFrameViewModel.Y));
                // Only this media-frame branch marks the start event handled; the placeholder
                // branch lets it continue bubbling.
                args.Handled = true;
            }
        }

        private void DragCompleted(object sender,
            DragCompletedEventArgs args)
        {
            var dragThumb = args.OriginalSource as Thumb;
            // Completion from any other thumb leaves the current operation in place and the event
            // unhandled.
            if (dragThumb != null && (dragThumb == _leftBottomThumb || dragThumb == _rightBottomThumb))
            {
                _currentDragOp = null;
                args.Handled = true;
            }
        }

        private void DragDelta(object sender, DragDeltaEventArgs args)
        {
            Thumb changedThumb = args.OriginalSource as Thumb;
            if (changedThumb == null) return;
            if (changedThumb != _leftBottomThumb && changedThumb != _rightBottomThumb) return;

            //if we are resizing, handle the event
            args.Handled = true;

            // Thumb events are marked handled before this check, so a delta with no active
            // operation still stops bubbling.
            if (_currentDragOp == null) return;

            var deltaH = args.HorizontalChange;

            // Movements under a thousandth of a unit are dropped to avoid needless model writes
            // and edit events.
            if (Math.Abs(deltaH) < 0.001) return;

            // Convert left-drag deltas to right-drag deltas.
            if (changedThumb == _leftBottomThumb)
                deltaH *= -1;

            // Adds the change to the current rendered width and expresses it relative to the width
            // at drag start. Example: initial 200, current 220, change 10 gives DeltaWidth 30 and
            // a requested width of 230.
            _currentDragOp.DeltaWidth = deltaH + AdornedElement.RenderSize.Width - _currentDragOp.InitialControlSize.Width;
            // The requested width is raised to MinimumSize.Width before the ratio is applied, so
            // the result is never narrower than that bound.
            Size size = this.GetSizeForWidth(Math.Max(MinimumSize.Width, _currentDragOp.InitialControlSize.Width + _currentDragOp.DeltaWidth));

            bool isOutOfBounds = false;
            Point? newPosition = null;
            if (changedThumb == _leftBottomThumb)
            {
                var position = _currentDragOp.InitialControlPosition;
                // Moves the left edge so the right edge stays at the initial position plus initial
                // width. Example: X 50, initial width 200, new width 230 gives X 20.
                var newX = position.X + _currentDragOp.InitialControlSize.Width - size.Width;
                if (newX >= 0)
                    newPosition = new Point(Math.Floor(newX), Math.Floor(position.Y));
                else
                    isOutOfBounds = true;
            }

            // A left drag that would push X below zero discards this whole update; neither size
            // nor position changes.
            if (isOutOfBounds) return;

            // Size and position are floored to whole units before being written back.
            size.Width = Math.Floor(size.Width);
            size.Height = Math.Floor(size.Height);

            if (newPosition.HasValue)
                _currentDragOp.SetPosition(newPosition.Value);
            // Position is set before size, and the edited event follows both writes so listeners
            // see the final values.
            _currentDragOp.SetSize(size);
            RaiseEvent(new ElementEditedEventArgs(ElementEditedEvent));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Calculates height for the given width to keep ratio.
        /// </summary>
        private Size GetSizeForWidth(double width)
        {
            // Example with canvas 400x200 inside control 410x210: a requested 310 becomes 300,
            // height 150, result 310x160; a requested 250 becomes 240, height 120 is raised to
            // 140, width 280, result 290x150.
            double aspectRatio;
            double height;

            // The requested width is in control space; it is taken into canvas space here, and the
            // border is added back on below.
            width -= _currentDragOp.InitialControlSize.Width - _currentDragOp.InitialCanvasSize.Width;

            // Aspect ratio comes from the canvas size captured at drag start, so rounding in
            // earlier steps does not make the shape drift. A zero initial height gives an infinite
            // ratio.
            aspectRatio = _currentDragOp.InitialCanvasSize.Width / _currentDragOp.InitialCanvasSize.Height;
            // Height follows from the canvas ratio.
            height = width / aspectRatio;

            // Don't let the size get too small.
            if (height < MinimumSize.Height)
            {
                // Width is recomputed from the clamped height so the ratio is kept rather than the
                // requested width.
                height = MinimumSize.Height;
                width = height * aspectRatio;
            }

            // The border added back to each dimension is the difference between control and canvas
            // sizes captured at drag start.
            width += _currentDragOp.InitialControlSize.Width - _currentDragOp.InitialCanvasSize.Width;
            height += _currentDragOp.InitialControlSize.Height - _currentDragOp.InitialCanvasSize.Height;

            return new Size(width, height);
        }
        #endregion

        #region DragOperationInfo
        private partial class DragOperationInfo
        {
            #region Fields

            /// <summary>
            /// Exactly one of _target and _placeholderViewModel is set, depending on which
            /// constructor was used; the setters write only to the one that is non-null.
            /// </summary>
            private readonly object _target;
            private readonly object _placeholderViewModel;
            private readonly Size _initialCanvasSize;
            private readonly Size _initialControlSize;
            private readonly Point _initialControlPosition;
            /// <summary>
            /// Width change since drag start, written by DragDelta on each move.
            /// </summary>
            private double _deltaWidth;

            #endregion

            #region Construction

            /// <summary>
            /// Constructs the object.
            /// </summary>
            /// <param name="placeholderViewModel">The placeholder targetted by the resize operation.</param>
            /// <param name="initialCanvasSize">The initial size of the containing canvas.</param>
            /// <param name="initialControlSize">The initial size of the resizable control.</param>
            /// <param name="initialControlPosition">The initial position of the resizable control.</param>
            public DragOperationInfo(PlaceholderViewModel placeholderViewModel, Size initialCanvasSize, Size initialControlSize, Point initialControlPosition)
            {
                // Placeholder operations leave _target null.
                _placeholderViewModel = placeholderViewModel;
                _initialCanvasSize = initialCanvasSize;
                _initialControlSize = initialControlSize;
                _initialControlPosition = initialControlPosition;
            }

            /// <summary>
            /// Constructs the object for a media frame targetted by the resize operation.
            /// </summary>
            public DragOperationInfo(IMediaFrameViewModel target, Size initialCanvasSize, Size initialControlSize, Point initialControlPosition)
            {
                // Media-frame operations leave _placeholderViewModel null.
                _target = target;
                _initialCanvasSize = initialCanvasSize;
                _initialControlSize = initialControlSize;
                _initialControlPosition = initialControlPosition;
            }

            #endregion

            #region Properties
            public void SetPosition(Point position)
            {
                // A media frame view model receives the coordinates directly.
                if (_target != null)
                {
                    ((IMediaFrameViewModel)_target).X = position.X;
                    ((IMediaFrameViewModel)_target).Y = position.Y;
                }
                // A placeholder's coordinates go to its Model rather than to the view model.
                if (_placeholderViewModel != null)
                {
                    var model = ((PlaceholderViewModel)_placeholderViewModel).Model;
                    model.X = position.X;
                    model.Y = position.Y;
                }
            }

            /// <summary>
            /// Size is written to the same object SetPosition uses: the media frame view model
            /// itself, or the placeholder's Model.
            /// </summary>
            public void SetSize(Size size)
            {
                if (_target != null)
                {
                    ((IMediaFrameViewModel)_target).Width = size.Width;
                    ((IMediaFrameViewModel)_target).Height = size.Height;
                }
                if (_placeholderViewModel != null)
                {
                    ((PlaceholderViewModel)_placeholderViewModel).Model.Width = size.Width;
                    ((PlaceholderViewModel)_placeholderViewModel).Model.Height = size.Height;
                }
            }
            /// <summary>
            /// Size captured at drag start that GetSizeForWidth uses for the aspect ratio.
            /// </summary>
            public Size InitialCanvasSize
            {
                get { return _initialCanvasSize; }
            }

            /// <summary>
            /// Size captured at drag start; its difference from InitialCanvasSize is treated as the
            /// border around the content.
            /// </summary>
            public Size InitialControlSize
            {
                get { return _initialControlSize; }
            }

            /// <summary>
            /// Position at drag start; DragDelta uses it to keep the right edge fixed on a
            /// left-thumb drag.
            /// </summary>
            public Point InitialControlPosition
            {
                get { return _initialControlPosition; }
            }

            /// <summary>
            /// Stored here and read back in the same DragDelta call that computes it.
            /// </summary>
            public double DeltaWidth
            {
                get { return _deltaWidth; }
                set { _deltaWidth = value; }
            }
            #endregion        
        }
        #endregion
    }
}
