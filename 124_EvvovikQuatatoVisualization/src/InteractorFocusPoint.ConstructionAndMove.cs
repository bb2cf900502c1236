using System;
using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor class for (left-mouse) dragging of rectangles on a <see cref="Scene2DSlice"/>.
    /// Additionally on hovering (without drag), the rectangle changes its look by further state dependent decorators (see <see cref="SceneModelKeyPoints2DSlice"/>.
    /// </summary>
    public class InteractorFocusPoint : InteractorMovable
    {
        #region Ctor

        ///<summary>
        /// Initializes a new instance of the <see cref="InteractorFocusPoint"/> class.
        ///</summary>
        ///<param name="priority">Priority of the interactor.</param>
        ///<param name="sceneModel">Currently used scene model.</param> 
        ///<param name="getInteractionZone">Zone in which the pointer gets active.</param>
        public InteractorFocusPoint(PriorityInfo priority, SceneModelFocusPointInteraction sceneModel, Func<Rect> getInteractionZone)
            : base(priority, sceneModel.Scene, sceneModel)
        {
            // No delayed update for the focus point, unlike the 350 ms default in the base.
            _delayedUpdateTime = 0;

            _sceneModel = sceneModel;
            _getInteractionZone = getInteractionZone;
        }


        #endregion

        #region Methods (private + protected)

        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            // return whether new mouse position is inside of active region
            return _getInteractionZone().Contains(new Point(me.X, me.Y));
        }

        /// <summary>
        /// Overrides the event overload so the base Point check, which maps through the movable, is
        /// never used here.
        /// </summary>
        protected override bool CanMoveTo(MouseEvent me)
        {
            return true;
        }

        protected override void Move(MouseEvent me, InteractionStateEnum interactionState)
        {
            // move the point in a 2d (orthogonal) direction relative to the slicing on the screen
            Point mouseAbsPosition = new Point(me.X, me.Y);
            // Clipping first keeps the point inside the region of interest even when the mouse
            // leaves it.
            Point pointToMove = MyScene.ClipCanvasPositionToROI(mouseAbsPosition);

            // Canvas pixels are scaled by the scene resolution into model units; at resolution
            // 0.5, a 10 pixel move gives 5.
            double dx = MyScene.Resolution * (pointToMove.X - _lastPos.X);
            double dy = MyScene.Resolution * (pointToMove.Y - _lastPos.Y);
            _sceneModel.Move(dx, dy, interactionState);

            // _lastPos is not advanced on the ending step.
            if (interactionState == InteractionStateEnum.Ending)
                return;
            _lastPos = pointToMove;
        }

        #endregion

        #region Variables

        private readonly SceneModelFocusPointInteraction _sceneModel;
        private readonly Func<Rect> _getInteractionZone;

        #endregion
    }
}
