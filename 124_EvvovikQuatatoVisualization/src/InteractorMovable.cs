using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization.Interactors;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor for moving an <see cref="IMovable"/>
    /// </summary>
    public class InteractorMovable : InteractorMovableBase
    {
        #region Constructors

        /// <summary>
        /// Create a new movable interactor for the given movable
        /// </summary>
        /// <param name="priority">The interactor's priority</param>
        /// <param name="scene">The parent scene</param>
        /// <param name="movable">The movable to interact with</param>
        /// <param name="boundsFunc">function to determine the movable's current bounds relative to the scene canvas coordinates</param>
        public InteractorMovable(PriorityInfo priority, Scene scene, IMovable movable, Func<IEnumerable<Point>> boundsFunc = null, InteractorMouseConfig mouseConfig = null)
            : base(priority, scene, mouseConfig)
        {
            _boundsFunc = boundsFunc;
            Movable = movable;
        }

        #endregion Constructors

        #region Private

        /// <summary>
        /// Pass setDepth false to read a canvas position without replacing the depth captured when
        /// the drag started.
        /// </summary>
        private Point WorldToCanvas(Point3D point, bool setDepth = true)
        {
            double depth;
            // The space chosen here must match the one in CanvasToWorld, or the round trip would
            // mix patient and projection coordinates.
            var canvasPos = Movable.ReferencePointIsInPatientSpace
                ? MyScene.PatientToCanvas(point, out depth)
                : MyScene.ProjectionToCanvas(point, out depth);
            if (setDepth)
                _depth = depth;
            return canvasPos;
        }

        private Point3D CanvasToWorld(Point point)
        {
            return Movable.ReferencePointIsInPatientSpace
                                         ? MyScene.CanvasToPatient(point, _depth)
                                         : MyScene.CanvasPixelToProjection(point, _depth);
        }

        #endregion Private

        #region Overrides

        /// <summary>
        /// abort interactor
        /// </summary>
        /// <param name="e"></param>
        protected override void Abort(KeyEvent e)
        {
            UpdateAffectedScenes();
        }

        /// <summary>
        /// perform actions when interaction begins
        /// </summary>
        /// <param name="mouseEvent"></param>
        protected override void OnInteractionStarted(MouseEvent mouseEvent)
        {
            var selectable = Selectable;
            selectable?.SetSelected();
        }

        /// <summary>
        /// Check if the movable can be moved to the current point.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        protected override bool CanMoveTo(Point p)
        {
            // Applies the same grab offset as Move, so the check tests the point the object would
            // actually move to.
            var targetPoint = CanvasToWorld( p + _startDiff );
            return Movable.CanMoveTo( targetPoint );
        }

        /// <summary>
        /// Go to 'MovableHover' state
        /// </summary>
        /// <param name="me"></param>
        protected override void MoveToHover(MouseEvent me)
        {
            // The final move is applied before the mouse capture is released and listeners are
            // told that the interaction has finished.
            Move(me, InteractionStateEnum.finishing);
            ReleaseMouseCapture();
            OnInteractionFinished( me );
            UpdateAffectedScenes();
        }

        /// <summary>
        /// Go to 'Move' state
        /// </summary>
        /// <param name="me"></param>
        protected override void MoveToMove(MouseEvent me)
        {
            Move(me, InteractionStateEnum.moving);
            // Called on every mouse move, so the work here runs at mouse-event rate.
            UpdateScenesInTwoPhases();
        }

        /// <summary>
        /// Go from 'Start' to 'Move' state
        /// </summary>
        /// <param name="me"></param>
        protected override void StartToMove(MouseEvent me)
        {
            CaptureMouse();
            // Called only for its side effect of storing the reference point's depth, which
            // CanvasToWorld reuses for the whole drag so the object stays on one depth plane. It
            // must run before SetStartPosition and Move.
            WorldToCanvas(Movable.ReferencePoint);
            _lastPos = new Point(me.X, me.Y);
            SetStartPosition(new Point(me.X, me.Y));
            Move(me, InteractionStateEnum.starting);
            UpdateScenesInTwoPhases();
        }

        /// <summary>
        /// check if mouse is over movable
        /// </summary>
        /// <param name="me"></param>
        /// <returns></returns>
        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            return Movable.HitTest(new Point(me.X, me.Y), MyScene.ToleranceMargin);
        }

        protected virtual void Move(MouseEvent me, InteractionStateEnum interactionState)
        {
            var canvasPos = new Point(me.X, me.Y) + _startDiff;
            if (_boundsFunc != null)
            {
                // clip the requested translation so that the bounds stay inside the scene
                var boundsIfMoved = WorldToCanvas(Movable.ReferencePoint, false);
                // The requested move is measured from the reference point's current canvas
                // position, not from the drag start.
                var translation = canvasPos - boundsIfMoved;
                // Materialized once because the bounds are read four times below. An empty
                // sequence makes Min and Max throw.
                var bounds = _boundsFunc().ToList();
                var boundingBox = new Rect(
                    new Point(bounds.Min(p => p.X), bounds.Min(p => p.Y)),
                    new Point(
                        bounds.Max(p => p.X),
                        bounds.Max(p => p.Y)
                    )
                );
                // The clipped result is an absolute canvas position for the reference point.
                canvasPos = MyScene.ClipCanvasBoundingBoxToROI(boundsIfMoved, translation, boundingBox);
            }
            else
                canvasPos = MyScene.ClipCanvasPositionToROI(canvasPos);
            var targetPoint = CanvasToWorld(canvasPos);
            Movable.MoveTo(targetPoint);
        }

        protected virtual void SetStartPosition(Point pos)
        {
            _startPosition = pos;
            var canvasPos = WorldToCanvas(Movable.ReferencePoint, false);

            // Keeps the grab offset so the object does not jump to the cursor. For example, a
            // reference point at (100,50) grabbed at (110,55) gives (-10,-5); the cursor at
            // (130,80) then targets (120,75).
            _startDiff = canvasPos - _startPosition;
        }

        #endregion Overrides
    }
}
