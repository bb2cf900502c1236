/*
 * Rotates the scene's slice view by mouse drag. IsMouseOverMovable finds the first line whose
 * start point lies within InteractionZoneSize of the cursor and stores that line's index in Axis.
 * StartToMove records the cursor in _lastPos and captures the mouse. Each MoveToMove turns the
 * drag since the previous event into a change of one rotation angle. MoveToHover releases the
 * capture.
 */
using VelnoLin.Domain.Contracts;
using VelnoLin.Domain.Core.ValueObjects;
using VelnoLin.Infrastructure.Contracts;
using VelnoLin.Infrastructure.Core;
using Evvovik.Quatato.Domain.Common.Model.SamplingGeometries.Storage;
using Evvovik.Quatato.Visualization.Cursors;
using Evvovik.Quatato.Visualization.Interactors;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor for Rotation of a slice.
    /// </summary>
    /// <remarks>
    /// Check <see cref="Move(MouseEvent, InteractionStateEnum)"/> in <see cref="InteractorMovable" /> for mouse handling.
    /// </remarks>
    internal class InteractorSliceRotator : InteractorMovableBase
    {
        internal SceneModelFocusPointInteraction SceneModel { get; }

        internal RotationAxis RotationAxis { get; }

        internal double InteractionZoneSize { get; }

        internal int Axis
        {
            get { return _axis; }
            set { _axis = value; }
        }
        private int _axis;

        /// <summary>
        /// Checks if MouseEvent is near SliceRotator.
        /// </summary>
        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            Line2D[] lines;

            // Rotation about X is grabbed at the horizontal lines; any other axis uses the
            // vertical lines.
            if (RotationAxis == RotationAxis.X)
            {
                lines = SceneModel.GetHorizontalLines();
            }
            else
            {
                lines = SceneModel.GetVerticalLines();
            }

            for (var i = 0; i < lines.Length; i++)
            {
                // The cursor is converted to framebuffer pixels so it can be compared with the
                // line start. Only the start point counts, as a straight-line distance.
                var distance = (MyScene.CanvasPixelToFramebuffer(new Point(me.X, me.Y)) - lines[i].Start).Length;

                // The first line in range wins, so where zones overlap the lowest index is chosen.
                if (distance < InteractionZoneSize)
                {
                    Axis = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when movement starts.
        /// </summary>
        /// <remarks>Notes last position.</remarks>
        protected override void StartToMove(MouseEvent me)
        {
            _lastPos = new Point(me.X, me.Y);
            CaptureMouse();
        }

        protected override bool CanMoveTo(Point point)
        {
            return true;
        }

        /// <summary>
        /// Releases the mouse capture while hovering.
        /// </summary>
        protected override void MoveToHover(MouseEvent me)
        {
            ReleaseMouseCapture();
        }

        /// <summary>
        /// Calculates delta x or y depending on rotation axis.
        /// </summary>
        protected override void MoveToMove(MouseEvent me)
        {

            var deltaX = me.X - _lastPos.X;
            var deltaY = me.Y - _lastPos.Y;

            if (RotationAxis == RotationAxis.X)
            {
                // Steps no larger than MinimumDelta are dropped and not added up, because _lastPos
                // is still updated below. Example: deltaY 4, RotationSpeed 0.5 and U 10 give a new
                // U of 12.
                if (deltaY > MinimumDelta || deltaY < -MinimumDelta)
                {
                    var newAngle = deltaY * RotationSpeed + SceneModel.Scene.RotationAngle.U;
                    SceneModel.Scene.RotationAngle = new Rotation(newAngle, SceneModel.Scene.RotationAngle.V);
                }
            }
            else
            {
                if (deltaX > MinimumDelta || deltaX < -MinimumDelta)
                {
                    var newAngle = deltaX * RotationSpeed + SceneModel.Scene.RotationAngle.V;
                    SceneModel.Scene.RotationAngle = new Rotation(SceneModel.Scene.RotationAngle.U, newAngle);
                }
            }

            // Updated on every event, so each step is measured from the previous event and not
            // from the drag start.
            _lastPos.X = me.X;
            _lastPos.Y = me.Y;
        }

        /// <summary>
        /// An abort keeps whatever angle has already been applied.
        /// </summary>
        protected override void Abort(KeyEvent keyEvent)
        {
        }
    }
}
