/*
 * Rotates the slice by relative angle steps passed to the scene's RotateAroundAxis, instead of
 * setting an absolute RotationAngle. Each drag is bracketed by two zero-angle calls on the V axis:
 * Starting when the drag begins and Ending on release. The Updating calls come in between.
 */
using System.Windows;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization.Interactors
{
    internal class InteractorEndoSliceRotator : InteractorSliceRotator
    {
        #region constructor

        public InteractorEndoSliceRotator(PriorityInfo priority, SceneModelFocusPointInteraction sceneModel, RotationAxis rotationAxis, double interactionZoneSize) :
            base(priority, sceneModel, rotationAxis, interactionZoneSize)
        {
        }


        #endregion

        #region 

        protected override void StartToMove(MouseEvent me)
        {
            // Records the drag start so the first update measures movement from this point.
            _lastPos = new Point(me.X, me.Y);
            base.CaptureMouse();

            _sceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, 0, InteractionStateEnum.Starting));
        }


        protected override void MoveToMove(MouseEvent me)
        {
            if (_rotationAxis == RotationAxis.Horizontal)
            {
                var dy = me.Y - _lastPos.Y;
                if (dy > minimumDelta || dy < -minimumDelta)
                {
                    var deltaAngle = dy * rotationSpeed;
                    // Only the step since the last event is sent; for example, dy = 4 gives a
                    // delta of 1.8 around U.
                    _sceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.UAxis, deltaAngle, InteractionStateEnum.Updating));
                }
            }
            else
            {
                var dx = me.X - _lastPos.X;

                if (dx > minimumDelta || dx < -minimumDelta)
                {
                    var deltaAngle = dx * rotationSpeed;
                    _sceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, deltaAngle, InteractionStateEnum.Updating));
                }
            }

            _lastPos.X = me.X;
            _lastPos.Y = me.Y;
        }


        protected override void MoveToHover(MouseEvent me)
        {
            base.ReleaseMouseCapture();

            // Ending is sent with the V axis even when the drag rotated around U.
            _sceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, 0, InteractionStateEnum.Ending));
        }

        #endregion
    }
}
