using System;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Tools;

namespace Evvovik.Presentation.MediaManagement
{
    using System.Windows.Interactivity;
    using Evvovik.Sidexis.Presentation.Common.MediaTimeline;

    /// <summary>
    /// Timeline behavior which will attach the timeline to the scroll movement
    /// </summary>
    public class TimelineMouseScrollBehavior : Behavior<FrameworkElement>
    {

        // Properties and Dependency Properties

        /// <summary>
        /// Indicate if there is an wheel action active, to prevent new events that could cause trouble
        /// </summary>
        private bool _actionStarted;

        /// <summary>
        /// Gets or sets the element to which the timeline is relative
        /// </summary>
        public TimelineScene RelativeElement
        {
            get { return (TimelineScene)GetValue(RelativeElementProperty); }
            set { SetValue(RelativeElementProperty, value); }
        }

        /// <summary>
        /// The dependency property of RelativeElement
        /// </summary>
        public static readonly DependencyProperty RelativeElementProperty =
            DependencyPropertyUtil.Register((TimelineMouseScrollBehavior me) => me.RelativeElement, RelativeElementChanged);

        #region inherited

        /// <summary>
        /// Called after the behavior is attached to the <see cref="P:System.Windows.Interactivity.Behavior.AssociatedObject"/>.
        /// </summary>
        /// <remarks>
        /// Override this to hook up functionality to the <see cref="P:System.Windows.Interactivity.Behavior.AssociatedObject"/>.
        /// </remarks>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The preview event is used so the wheel reaches the timeline before child elements
            // can handle it.
            AssociatedObject.PreviewMouseWheel += MouseWheel;
            AssociatedObject.MouseDown += MouseDown;
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseUp += AssociatedObjectOnMouseUp;
            RelativeElementChanged(this, RelativeElement, RelativeElement);
        }

        /// <summary>
        /// Called when the behavior is being detached from its <see cref="P:System.Windows.Interactivity.Behavior.AssociatedObject"/>, but before it has actually occurred.
        /// </summary>
        /// <remarks>
        /// Override this to unhook functionality from the <see cref="P:System.Windows.Interactivity.Behavior.AssociatedObject"/>.
        /// </remarks>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseWheel -= MouseWheel;
            AssociatedObject.MouseDown -= MouseDown;
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.MouseUp -= AssociatedObjectOnMouseUp;
            RelativeElementChanged(this, RelativeElement, null);
        }
        #endregion
        #region Property changes

        /// <summary>
        /// <see cref="RelativeElementProperty"/> changed
        /// </summary>
        /// <param name="timelineMouseScrollBehavior">Behavior the change belongs to</param>
        /// <param name="oldValue">old <see cref="RelativeElement"/></param>
        /// <param name="newValue">new <see cref="RelativeElement"/></param>
        private static void RelativeElementChanged(TimelineMouseScrollBehavior timelineMouseScrollBehavior, TimelineScene oldValue, TimelineScene newValue)
        {
            // Moves the button handlers from the old scene's MainScene to the new one, so a press
            // there also starts a drag.
            if (oldValue != null)
            {
                oldValue.MainScene.MouseDown -= timelineMouseScrollBehavior.MouseDown;
                oldValue.MainScene.MouseUp -= timelineMouseScrollBehavior.AssociatedObjectOnMouseUp;
            }
            if (newValue != null)
            {
                newValue.MainScene.MouseDown += timelineMouseScrollBehavior.MouseDown;
                newValue.MainScene.MouseUp += timelineMouseScrollBehavior.AssociatedObjectOnMouseUp;
            }
        }

        #endregion

        private void MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (RelativeElement == null) return;
            // While a button is held the drag owns scrolling, so wheel input is ignored to avoid
            // two sources moving the timeline.
            if (_actionStarted) return;

            // Wheel delta is negated: rolling forward gives a positive delta and scrolls the
            // timeline back, e.g. 120 becomes -120.
            RelativeElement.ScrollTo(-e.Delta);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPosition = Mouse.GetPosition(AssociatedObject);
            Vector delta = currentPosition - _lastMousePos;

            if (RelativeElement == null) return;
            if (!_actionStarted) return; // no mouse down = no movement based explorer 
            // The anchor is not updated below the threshold, so small moves add up; a 61-pixel
            // drag scrolls by 61 and resets the anchor.
            if ((!(Math.Abs(delta.Y) > 60))) return; // only act once the mouse moved far enough
            _lastMousePos = currentPosition;
            // Fractional pixel offsets are truncated toward zero for ScrollTo.
            RelativeElement.ScrollTo((int)delta.Y);
        }

        private Point _lastMousePos;


        private void AssociatedObjectOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Releasing capture raises LostMouseCapture, which is what ends the drag.
            Mouse.Capture(null);
        }

        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            _actionStarted = true;
            _lastMousePos = Mouse.GetPosition(AssociatedObject);

            // move capture to capture if user leave the mouse ontop of the element
            Mouse.Capture(AssociatedObject);
            // A handler is added on each press, so several may be attached; each only clears the
            // flag, so repeats do no harm.
            AssociatedObject.LostMouseCapture += AssociatedObjectOnLostMouseCapture;
        }

        private void AssociatedObjectOnLostMouseCapture(object sender, MouseEventArgs mouseEventArgs)
        {
            // Ending the drag here covers both button release and capture taken away by another
            // element or window.
            _actionStarted = false;
        }
    }
}
