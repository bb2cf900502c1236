/*
 * Lets the user scroll a TimelineScene with the mouse wheel or by dragging, from either the
 * element this behavior is attached to or the scene's MainScene. A mouse down on either starts a
 * drag: the position is recorded, the mouse is captured to the attached element, and
 * `_actionStarted` is set. While dragging, each vertical movement past 60 pixels scrolls the scene
 * by that movement, and the wheel is ignored. A mouse up releases capture, and losing capture ends
 * the drag.
 */
#region

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using VelnoLin.Tools;

#endregion

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineMouseScrollBehavior : Behavior<FrameworkElement>
    {
        #region Dependency Properties

        /// <summary>
        /// The change callback moves the MainScene mouse handlers from the old scene to the new one
        /// whenever the bound scene changes.
        /// </summary>
        public static readonly DependencyProperty RelativeElementProperty = DependencyPropertyUtil.Register<TimelineScene, TimelineMouseScrollBehavior>(k => k.RelativeElement, new Action<TimelineMouseScrollBehavior, TimelineScene, TimelineScene>(RelativeElementChanged));

        public TimelineScene RelativeElement {
            get => (TimelineScene)GetValue(RelativeElementProperty);
            set => SetValue(RelativeElementProperty, value);
        }

        #endregion

        #region Methods
        protected override void OnAttached() {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += MouseWheel;
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseDown += MouseDown;
            AssociatedObject.MouseUp += AssociatedObjectOnMouseUp;
            // Passing the same scene as both old and new removes and then adds the MainScene
            // handlers, so a scene bound before attaching is hooked exactly once.
            RelativeElementChanged(this, RelativeElement, RelativeElement);
        }
        protected override void OnDetaching() {
            base.OnDetaching();
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.PreviewMouseWheel -= MouseWheel;
            AssociatedObject.MouseDown -= MouseDown;
            AssociatedObject.MouseUp -= AssociatedObjectOnMouseUp;
            // Passing null as the new scene only unhooks the current scene's MainScene handlers.
            RelativeElementChanged(this, RelativeElement, null);
        }


        private static void RelativeElementChanged(TimelineMouseScrollBehavior timelineMouseScrollBehavior, TimelineScene oldTimelineScene, TimelineScene newTimelineScene) {
            if (oldTimelineScene != null) {
                oldTimelineScene.MainScene.MouseDown -= timelineMouseScrollBehavior.MouseDown;
                oldTimelineScene.MainScene.MouseUp -= timelineMouseScrollBehavior.AssociatedObjectOnMouseUp;
            }
            if (newTimelineScene != null) {
                newTimelineScene.MainScene.MouseDown += timelineMouseScrollBehavior.MouseDown;
                newTimelineScene.MainScene.MouseUp += timelineMouseScrollBehavior.AssociatedObjectOnMouseUp;
            }
        }
        #endregion

        #region Events

        private void MouseWheel(object sender, MouseWheelEventArgs e) {
            if (_actionStarted)
                return;
            if (RelativeElement == null)
                return;
            // The delta is negated, so one wheel notch of +120 calls ScrollTo(-120).
            RelativeElement.ScrollTo(-e.Delta);
        }

        private void OnMouseMove(object sender, MouseEventArgs e) {
            var mouse = Mouse.GetPosition(AssociatedObject);
            var delta = mouse - _lastMousePos;
            if (RelativeElement == null)
                return;
            if (_actionStarted) {
                // The reference point moves only when a scroll happens, so small moves add up: 40
                // pixels alone does nothing, and 40 more gives 80 and ScrollTo(80).
                if (Math.Abs(delta.Y) > 60) {
                    _lastMousePos = mouse;
                    RelativeElement.ScrollTo((int)delta.Y);
                }
            }
        }

        private void AssociatedObjectOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs) {
            // Releasing capture raises LostMouseCapture, which is what clears `_actionStarted`.
            Mouse.Capture(null);
        }
        private void MouseDown(object sender, MouseButtonEventArgs e) {
            _actionStarted = true;
            _lastMousePos = Mouse.GetPosition(AssociatedObject);
            Mouse.Capture(AssociatedObject);
            AssociatedObject.LostMouseCapture += AssociatedObjectOnLostMouseCapture;
        }
        private void AssociatedObjectOnLostMouseCapture(object sender, MouseEventArgs mouseEventArgs) {
            _actionStarted = false;
        }
        #endregion


        #region Private Fileds
        private bool _actionStarted;
        private Point _lastMousePos;
        #endregion
    }
}
