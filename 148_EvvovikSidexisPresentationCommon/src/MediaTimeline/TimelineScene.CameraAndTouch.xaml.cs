/*
 * Keeps the 3D timeline's camera, spotlights and carpet gradient lined up with the current
 * coverflow, and turns vertical touch swipes and double clicks into navigation or commands.
 * SyncVisualControlsWithData removes the visuals queued on the previous sync, resets the camera to
 * the carpet start, keeps or drops the current coverflow and jumps the camera to it, then queues
 * every non-light visual for the next sync. On touch-up, unless _isDragging is set, a long enough
 * vertical swipe moves to the neighbouring coverflow with animation. Animated moves suspend the
 * coverflow container's rendering until the camera animation completes.
 */
using VelnoLin.Tools.Exceptions;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene : UserControl, INotifyPropertyChanged
    {
        private void SyncVisualControlsWithData()
        {
            // Returns before touching the removal list or the camera, so nothing is reset while
            // there is no viewport.
            if (Viewport == null)
            {
                return;
            }

            // These visuals were queued at the end of the previous call, so a visual leaves the
            // viewport one sync after it was captured.
            foreach (Visual3D visual in _listWithObjectsToRemove)
            {
                Viewport.Children.Remove(visual);
            }

            _listWithObjectsToRemove.Clear();
            // Runs before the coverflow check, so with no coverflows the camera is left at the
            // carpet start.
            SynchronizeCameraPositionWithCarpetEdgeOnStartup();
            if (_viewModel.Current.CoverflowsCount > 0)
            {
                // NeedsResetFocus is a one-shot flag: it is cleared here and focus goes to the
                // first coverflow.
                if (_viewModel.Current.NeedsResetFocus)
                {
                    _viewModel.Current.NeedsResetFocus = false;
                    _currentCoverflowsContainer.CurrentCoverflow = _viewModel.Current.Coverflows.First();
                }
                else if (!_viewModel.Current.Coverflows.Contains(_currentCoverflowsContainer.CurrentCoverflow))
                {
                    // A coverflow no longer in the list is dropped, so the camera is not moved to
                    // a stale item.
                    _currentCoverflowsContainer.CurrentCoverflow = null;
                }

                if (_currentCoverflowsContainer.CurrentCoverflow != null)
                {
                    // Looks up the control whose DataContext is the current view model; if none
                    // matches, the camera stays at the startup position.
                    CoverflowControl coverflowControl = _currentCoverflowsContainer.Children.FirstOrDefault(child => child.DataContext == _currentCoverflowsContainer.CurrentCoverflow);
                    if (coverflowControl != null)
                    {
                        MoveCameraAndSpotlightsToSpecificDate(((ICoverflowViewModel)coverflowControl.DataContext).Position, false);
                    }
                }

                _timelineMarkDictionary.Clear();
            }

            // Lights are recognised as ModelVisual3D whose Content is a Light and are never
            // queued, so they survive every sync.
            IEnumerable<Visual3D> visualsWithoutLights = Viewport.Children.Where(item => !(item is ModelVisual3D modelVisual && modelVisual.Content is Light));
            foreach (Visual3D visual in visualsWithoutLights)
            {
                _listWithObjectsToRemove.Add(visual);
            }

            InvalidateVisual();
        }

        private void SynchronizeCameraPositionWithCarpetEdgeOnStartup()
        {
            // Passing null removes any running animation; without that the animated value would
            // hide the local value set below.
            Camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
            _fadeOutAnimatable.BeginAnimation(FadeOutAnimatable.PositionProperty, null);
            Camera.Position = new Point3D(Camera.Position.X, Camera.Position.Y, CAMERA_BORDER_CARPET_START_UP);
            _fadeOutAnimatable.Position = Camera.Position;
        }

        private void OverwriteCurrentCoverflow(ICoverflowViewModel newControl)
        {
            _currentCoverflowsContainer.CurrentCoverflow = newControl;
        }

        private void MoveCameraAndSpotlightsToSpecificDate(int position, bool withAnimation)
        {
            // With no coverflows the carpet ends at the startup border; otherwise at
            // CoverflowsCount - 2.
            double lastPosition = (ViewModel.Current.CoverflowsCount <= 0) ? CAMERA_BORDER_CARPET_START_UP : (ViewModel.Current.CoverflowsCount - 2);
            double itemPosition = position;
            double carpetLength = lastPosition - -50.0;
            // The carpet runs from -50 to lastPosition. Example: 12 coverflows give lastPosition
            // 10 and carpetLength 60; position 4 gives begin (4 + 50) / 60 = 0.9 and end 0.9 + 16
            // / 60 ≈ 1.17, so offsets can exceed 1.
            double carpetBeginOffset = (itemPosition - -50.0) / carpetLength;
            double carpetEndOffset = carpetBeginOffset + 16.0 / carpetLength;
            double coverflowCoordinate = GetCoverflowCoordinateForPosition(position);
            // The camera sits 20 units before the coverflow along Z and keeps its X and Y.
            Point3D pointToCamera = new Point3D(Camera.Position.X, Camera.Position.Y, coverflowCoordinate - 20.0);
            // The next-coverflow light is 2 units higher and 7 units further back than the camera.
            Point3D point3DToCamera = new Point3D(Camera.Position.X, Camera.Position.Y + 2.0, coverflowCoordinate - 20.0 - 7.0);
            CircleEase easingFunction = new CircleEase
            {
                EasingMode = EasingMode.EaseOut
            };
            // In the animated branch the camera and carpet take one second and both lights take
            // half a second, all with the same ease-out.
            if (withAnimation)
            {
                Point3DAnimation cameraAnimation = new Point3DAnimation
                {
                    To = pointToCamera,
                    EasingFunction = easingFunction,
                    Duration = new Duration(TimeSpan.FromSeconds(1.0))
                };
                Point3DAnimation lightAnimation = new Point3DAnimation
                {
                    To = pointToCamera,
                    EasingFunction = easingFunction,
                    Duration = new Duration(TimeSpan.FromSeconds(0.5))
                };
                Point3DAnimation nextLightAnimation = new Point3DAnimation
                {
                    EasingFunction = easingFunction,
                    To = point3DToCamera,
                    Duration = new Duration(TimeSpan.FromSeconds(0.5))
                };
                DoubleAnimation carpetBeginAnimation = new DoubleAnimation();
                carpetBeginAnimation.EasingFunction = easingFunction;
                carpetBeginAnimation.To = carpetBeginOffset;
                carpetBeginAnimation.Duration = new Duration(TimeSpan.FromSeconds(1.0));
                DoubleAnimation carpetEndAnimation = new DoubleAnimation();
                carpetEndAnimation.EasingFunction = easingFunction;
                carpetEndAnimation.To = carpetEndOffset;
                carpetEndAnimation.Duration = new Duration(TimeSpan.FromSeconds(1.0));
                BeginAnimation(LightPositionProperty, lightAnimation);
                BeginAnimation(LightPositionNextCoverflowProperty, nextLightAnimation);
                CarpetGradientStopBegin.BeginAnimation(GradientStop.OffsetProperty, carpetBeginAnimation);
                CarpetGradientStopEnd.BeginAnimation(GradientStop.OffsetProperty, carpetEndAnimation);
                // Unhooks the previous camera animation, so a superseded animation cannot end the
                // rendering suspension while this one runs.
                if (_lastAnimation != null)
                {
                    _lastAnimation.Completed -= PositionAnimationOnCompleted;
                }

                cameraAnimation.Completed += PositionAnimationOnCompleted;
                _lastAnimation = cameraAnimation;
                // Rendering stays suspended until PositionAnimationOnCompleted runs for this
                // camera animation.
                _currentCoverflowsContainer.IsRenderingSuspended = true;
                Camera.BeginAnimation(ProjectionCamera.PositionProperty, cameraAnimation);
                // The fade-out position gets the same animation as the camera, so the two move
                // together.
                _fadeOutAnimatable.BeginAnimation(FadeOutAnimatable.PositionProperty, cameraAnimation);
            }
            else
            {
                // Animations are cleared before the values are assigned, since an active animation
                // would hide them; this branch leaves IsRenderingSuspended unchanged.
                BeginAnimation(LightPositionProperty, null);
                BeginAnimation(LightPositionNextCoverflowProperty, null);
                Camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
                CarpetGradientStopBegin.BeginAnimation(GradientStop.OffsetProperty, null);
                CarpetGradientStopEnd.BeginAnimation(GradientStop.OffsetProperty, null);
                _fadeOutAnimatable.BeginAnimation(FadeOutAnimatable.PositionProperty, null);
                LightPosition = pointToCamera;
                LightPositionNextCoverflow = point3DToCamera;
                Camera.Position = pointToCamera;
                CarpetGradientStopBegin.Offset = carpetBeginOffset;
                CarpetGradientStopEnd.Offset = carpetEndOffset;
                _fadeOutAnimatable.Position = pointToCamera;
            }
        }

        private void PositionAnimationOnCompleted(object sender, EventArgs eventArgs)
        {
            _currentCoverflowsContainer.IsRenderingSuspended = false;
        }

        private void UpdateTouchPosition(TouchPoint point)
        {
            // A new touch-down clears the dragging flag and becomes the start point of the swipe.
            _isDragging = false;
            _touchDownPositionOnScreen = point;
        }

        private void ProcessTouchUpEvent(TouchPoint point)
        {
            // A touch that turned into a drag never triggers coverflow navigation, and the
            // touch-up point is not stored.
            if (_isDragging)
            {
                return;
            }

            _touchUpPositionOnScreen = point;
            if (!HasMinDeltaForMovingToCoverflow())
            {
                return;
            }

            MoveToCoverflowUsingTouchPositions();
        }

        private bool HasMinDeltaForMovingToCoverflow()
        {
            // Throws OwsMissingDataException when either touch point is missing.
            if (_touchDownPositionOnScreen == null)
            {
                throw new OwsMissingDataException();
            }

            if (_touchUpPositionOnScreen == null)
            {
                throw new OwsMissingDataException();
            }

            Point position = _touchDownPositionOnScreen.Position;
            double y = position.Y;
            position = _touchUpPositionOnScreen.Position;
            // Only vertical distance counts: a touch-down at Y 100 and touch-up at Y 125 differ by
            // 25 and do not move.
            return Math.Abs(y - position.Y) >= 30.0;
        }

        private void MoveToCoverflowUsingTouchPositions()
        {
            object adjacentCoverflow;
            if (!GetTouchDirection())
            {
                // A false direction (finger moved up) asks for the coverflow one step back; a true
                // one asks for one step forward.
                adjacentCoverflow = _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, -1);
            }
            else
            {
                adjacentCoverflow = _viewModel.Current.TryGetCoverflowRelativeTo(_currentCoverflowsContainer.CurrentCoverflow, 1);
            }

            if (!(adjacentCoverflow is ICoverflowViewModel coverflowViewModel))
            {
                // With no neighbour in that direction the touch points are kept.
                return;
            }

            MoveCameraAndSpotlightsToSpecificDate(coverflowViewModel.Position, true);
            OverwriteCurrentCoverflow(coverflowViewModel);
            // Both points are cleared only after a successful move.
            _touchUpPositionOnScreen = null;
            _touchDownPositionOnScreen = null;
        }

        private bool GetTouchDirection()
        {
            if (_touchDownPositionOnScreen == null)
            {
                throw new OwsMissingDataException();
            }

            Point position = _touchDownPositionOnScreen.Position;
            double y = position.Y;
            if (_touchUpPositionOnScreen == null)
            {
                throw new OwsMissingDataException();
            }

            position = _touchUpPositionOnScreen.Position;
            // Returns true when the touch-up Y is greater than the touch-down Y, meaning the
            // finger moved down the screen.
            return y < position.Y;
        }

        private void RootMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose OriginalSource is itself an ImagePresenterControl are handled.
            ImagePresenterControl control = e.OriginalSource as ImagePresenterControl;
            if (control == null)
            {
                return;
            }

            // Only a double click on an already selected image raises the Zoom command.
            if (control.Data.IsSelected && e.ClickCount == 2)
            {
                CallActionWithTimeThrottling(delegate
                {
                    RaiseCustomEvent(ImagePresenterControl.ShowInCommand, "Zoom", control.MediaObject);
                }, TimeSpan.FromMilliseconds(200.0));
            }
        }

        private void CallActionWithTimeThrottling(Action action, TimeSpan timeSpan)
        {
            // The timestamp is updated only when the action runs, so every call within the span
            // after it is dropped.
            if (DateTime.Now - _lastActivated < timeSpan)
            {
                return;
            }

            _lastActivated = DateTime.Now;
            action();
        }
    }
}
