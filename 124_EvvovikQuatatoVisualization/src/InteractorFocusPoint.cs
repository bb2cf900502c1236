using VelnoLin.Infrastructure.Contracts;
using VelnoLin.Infrastructure.Core;
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    ///     This class represents an arbitrary integer point (x,y) with respect to a scene.
    /// </summary>
    /// <remarks>This is used to set a point in a canvas typically via mouse interaction. The point is locked to the granularity of the scene for discrete steps. This comes in handy e.g. when the mouse movement is used to set a cross-section inside a scene.</remarks>
          public class InteractorFocusPoint
        : InteractorMovable
    {
        /// <summary>
        /// Checks if MouseEvent is within the interaction zone.
        /// </summary>
        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            return _getInteractionZone.Invoke().Contains(new Point(me.X, me.Y));
        }

        protected override bool CanMoveTo(MouseEvent me)
        {
            return true;
        }

        /// <summary>
        /// Moves FocusPoint within its defined rectengle by calculating the new position and abs Val of Delta using the _sceneModel.
        /// </summary>
        protected override void Move(MouseEvent me, InteractionStateEnum interactionState)
        {
            var newPos = new Point(me.X, me.Y);
            // Clipping comes before the delta so that dragging outside the region of interest
            // never moves the point past its edge.
            var currentPos = MyScene.ClipCanvasPositionToROI(newPos);

            // Canvas movement is converted to scene units. For example, a Resolution of 0.5 turns
            // a 10 pixel drag into 5.
            var deltaX = MyScene.Resolution * (currentPos.X - _lastPos.X);
            var deltaY = MyScene.Resolution * (currentPos.Y - _lastPos.Y);
            
            _sceneModel.Move(deltaX, deltaY, interactionState);

            // The final move is still passed on, but the last position is kept when the
            // interaction ends.
            if (interactionState == InteractionStateEnum.EndingIfMoved) return;

            _lastPos = currentPos;
        }
    }
}
