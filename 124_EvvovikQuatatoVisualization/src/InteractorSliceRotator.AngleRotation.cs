/*
 * Lets the user tilt a slice by dragging one of its rotation axis handles. The drag runs on the
 * base class state machine: idle, hover, start, move. The hover test looks for an axis line of the
 * chosen orientation whose start point lies within the interaction zone size of the mouse. Once
 * dragging, each mouse move changes one part of the scene's absolute RotationAngle. Vertical mouse
 * motion changes U for horizontal axes, and horizontal motion changes V for vertical axes.
 */
using System.Windows;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization
{
    internal class InteractorSliceRotator : InteractorMovableBase
    {
        #region variables

        protected readonly SceneModelFocusPointInteraction _sceneModel;
        protected readonly RotationAxis _rotationAxis;
        protected readonly double _interactionZoneSize;
        /// <summary>
        /// Index of the axis line last found under the mouse by the hover test.
        /// </summary>
        protected int _axis;

        #endregion

        #region constants

        /// <summary>
        /// Angle added per unit of mouse movement; a drag of 10 units adds 4.5 to the angle.
        /// </summary>
        protected const double rotationSpeed = 0.45;
        /// <summary>
        /// A movement in one event only rotates the slice when its magnitude exceeds this value.
        /// </summary>
        protected const double minimumDelta = 0.99;

        #endregion

        #region constructor

        public InteractorSliceRotator(PriorityInfo priority, SceneModelFocusPointInteraction sceneModel, RotationAxis rotationAxis, double interactionZoneSize) :
            base(priority, sceneModel.Scene, MouseButtonType.Left, CustomCursors.Arrow,
          rotationAxis == RotationAxis.Horizontal ? CustomCursors.TiltHorizontal : CustomCursors.TiltVertical,
          rotationAxis == RotationAxis.Horizontal ? CustomCursors.TiltHorizontal : CustomCursors.TiltVertical,
          rotationAxis == RotationAxis.Horizontal ? CustomCursors.TiltHorizontal : CustomCursors.TiltVertical)
        {
            _sceneModel = sceneModel;
            _rotationAxis = rotationAxis;
            _interactionZoneSize = interactionZoneSize;
        }


        #endregion

        #region implementation of abstract methods

        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            // if the mouse isn't over the slice rotation axis hit zone each axis is assigned to, don't start rotation
            var axes = _rotationAxis == RotationAxis.Horizontal ? _sceneModel.GetHorizontalLines() : _sceneModel.GetVerticalLines();

            for (var i = 0; i < axes.Length; i++)
            {
                // Mouse coordinates are canvas pixels, while the axis lines are compared in
                // framebuffer coordinates.
                var framebufferPosition = MyScene.CanvasPixelToFramebuffer(new Point(me.X, me.Y));
                var vector = framebufferPosition - axes[i].Start;

                // Only the distance to the line's start point counts, and the first line within
                // range wins.
                if (vector.Length < _interactionZoneSize)
                {
                    _axis = i;
                    return true;
                }
            }

            return false;
        }

        protected override void StartToMove(MouseEvent me)
        {
            _lastPos = new Point(me.X, me.Y);
            base.CaptureMouse();
        }

        protected override bool CanMoveTo(Point p)
        {
            return true;
        }

        protected override void MoveToHover(MouseEvent me)
        {
            base.ReleaseMouseCapture();
        }

        protected override void MoveToMove(MouseEvent me)
        {
            if (_rotationAxis == RotationAxis.Horizontal)
            {
                var dy = me.Y - _lastPos.Y;
                // Because _lastPos is reset after every event, steps at or below the threshold are
                // dropped rather than summed.
                if (dy > minimumDelta || dy < -minimumDelta)
                {
                    // Example: dy = 4 with U = 10 gives 4 * 0.45 + 10 = 11.8, and V stays
                    // unchanged.
                    var newValue = dy * rotationSpeed + _sceneModel.Scene.RotationAngle.U;
                    _sceneModel.Scene.RotationAngle = new Rotation(newValue, _sceneModel.Scene.RotationAngle.V);
                }
            }
            else
            {
                var dx = me.X - _lastPos.X;

                if (dx > minimumDelta || dx < -minimumDelta)
                {
                    var newValue = dx * rotationSpeed + _sceneModel.Scene.RotationAngle.V;
                    _sceneModel.Scene.RotationAngle = new Rotation(_sceneModel.Scene.RotationAngle.U, newValue);
                }
            }

            _lastPos.X = me.X;
            _lastPos.Y = me.Y;
        }

        protected override void Abort(KeyEvent e)
        {
 
        }

        #endregion
    }
}
