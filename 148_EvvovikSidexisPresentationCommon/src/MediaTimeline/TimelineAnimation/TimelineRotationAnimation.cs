/*
 * Performs a timeline switch as a quarter turn of a 3D rotation node while the viewport's opacity
 * animates alongside it. The out phase turns the node from 0 to plus or minus 90 degrees in 350 ms
 * while the viewport fades out. The in phase turns it from the opposite side back to 0 in 500 ms
 * while the viewport fades in. StartAnimationOut and StartAnimationIn are protected overrides of
 * the base class. Only the rotations' Completed events are wired to AnimationOutCompleted and
 * AnimationInCompleted; the opacity animations are not.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation
{
    public class TimelineRotationAnimation : TimelineSwitchAnimationBase
    {
        /// <summary>
        /// Durations in milliseconds: the out phase is shorter than the in phase.
        /// </summary>
        public const int ANIMATION_TIME_OUT = 350;
        public const int ANIMATION_TIME_IN = 500;

        private readonly AxisAngleRotation3D _rotationNode = null;
        private readonly Viewport3D _viewport = null;

        private DoubleAnimation _rotationAnimationIn = null;
        private DoubleAnimation _rotationAnimationOut = null;
        private DoubleAnimation _opacityAnimationIn = null;
        private DoubleAnimation _opacityAnimationOut = null;

        /// <summary>
        /// Write-only, and it only changes the rotation animations. The out angle and the in start
        /// angle have opposite signs, so the turn carries on in one direction, for example 0 to 90
        /// and then -90 to 0.
        /// </summary>
        public bool IsClockwise
        {
            set
            {
                if (value)
                {
                    _rotationAnimationIn.To = 0;
                    _rotationAnimationIn.From = -90;

                    _rotationAnimationOut.To = 90;
                    _rotationAnimationOut.From = 0;
                }
                else
                {
                    _rotationAnimationIn.To = 0;
                    _rotationAnimationIn.From = 90;

                    _rotationAnimationOut.To = -90;
                    _rotationAnimationOut.From = 0;
                }
            }
        }

        public TimelineRotationAnimation(AxisAngleRotation3D rotationNode,Viewport3D viewport)
        {
            _rotationNode = rotationNode;
            _viewport = viewport;
            // Each easing instance is shared by one rotation and one opacity animation, so the two
            // animations in a phase keep the same curve.
            var easeOut = new CircleEase { EasingMode = EasingMode.EaseOut };
            var easeIn = new CircleEase { EasingMode = EasingMode.EaseIn };
            _rotationAnimationOut = new DoubleAnimation
            {
                From = 0,
                To = 90,
                Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_OUT)),
                EasingFunction = easeIn
            };

            _rotationAnimationIn = new DoubleAnimation
            {
                From =-90,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_IN)),
                EasingFunction = easeOut
            };

            _opacityAnimationIn = new DoubleAnimation { From = 0, To = 1 };
            _opacityAnimationIn.Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_IN));
            _opacityAnimationIn.EasingFunction = easeOut;

            _opacityAnimationOut = new DoubleAnimation { From = 1, To = 0, Duration = new Duration(TimeSpan.FromMilliseconds(ANIMATION_TIME_OUT)), EasingFunction = easeIn };

            // Completion is taken from the rotations because each one runs as long as the fade in
            // its phase.
            _rotationAnimationOut.Completed += AnimationOutCompleted;
            _rotationAnimationIn.Completed += AnimationInCompleted;
        }

        protected override void StartAnimationOut()
        {
            // BeginAnimation replaces any animation already running on these properties, so a new
            // phase cuts off the previous one.
            _rotationNode.BeginAnimation(AxisAngleRotation3D.AngleProperty, _rotationAnimationOut);
            _viewport.BeginAnimation(UIElement.OpacityProperty, _opacityAnimationOut);
        }

        protected override void StartAnimationIn()
        {
            _rotationNode.BeginAnimation(AxisAngleRotation3D.AngleProperty, _rotationAnimationIn);
            _viewport.BeginAnimation(UIElement.OpacityProperty, _opacityAnimationIn);
        }
    }
}
