using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Visualization.Cursors;
using Cursor = System.Windows.Input.Cursor;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor class for (left-mouse) dragging of rectangles on a <see cref="Scene2DSlice"/>.
    /// Additionally on hovering (without drag), the rectangle changes its look by further state dependent decorators (see <see cref="SceneModelKeyPoints2DSlice"/>.
    /// </summary>
    public class InteractorMovable : InteractorMovableBase
    {
        protected InteractionState Idle { get; set; }


        #region Variables

        protected double _depth;

        private readonly Func<IEnumerable<Point>> _boundsFunc;

        /// <summary>
        /// Offset from the grab point to the object's reference point, so the object keeps that
        /// offset instead of snapping its reference to the cursor.
        /// </summary>
        private Vector _startDiff;

        private Point _startPosition;

        #endregion


        #region Ctor

        ///<summary>
        /// Initializes a new instance of the <see cref="InteractorMovable"/> class.
        ///</summary>
        ///<param name="priority">Priority of the interactor.</param>
        ///<param name="scene">Currently used scene.</param>
        ///<param name="movable">Movable object that should be interacted with.</param>
        ///<param name="boundsFunc">Optional provider of the object's canvas bounds.</param>
        public InteractorMovable(PriorityInfo priority, Scene scene, IMovable movable, Func<IEnumerable<Point>> boundsFunc = null)
            : this(priority, scene)
        {
            _boundsFunc = boundsFunc;
            Movable = movable;
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="InteractorMovable"/> class with the button and cursors of a mouse configuration (the default one when null).
        ///</summary>
        public InteractorMovable(PriorityInfo priority, Scene scene, IMovable movable, Func<IEnumerable<Point>> boundsFunc, Interactors.InteractorMouseConfig mouseConfig)
            : this(priority, scene, mouseConfig ?? new Interactors.InteractorMouseConfig())
        {
            _boundsFunc = boundsFunc;
            Movable = movable;
        }

        private InteractorMovable(PriorityInfo priority, Scene scene, Interactors.InteractorMouseConfig mouseConfig)
            : base(priority, scene, mouseConfig.ButtonType, mouseConfig.IdleCursor, mouseConfig.HoverCursor, mouseConfig.StartCursor, mouseConfig.MoveCursor)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="InteractorMovable"/> class with the hand cursors.
        ///</summary>
        ///<param name="priority">Priority of the interactor.</param>
        ///<param name="scene">Currently used scene.</param>
        public InteractorMovable(PriorityInfo priority, Scene scene)
            : base(priority, scene, MouseButtonType.Left, CustomCursors.Arrow, CustomCursors.HandOpen,
                CustomCursors.HandClose, CustomCursors.HandClose)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="InteractorMovable"/> class.
        ///</summary>
        ///<param name="priority">Priority of the interactor.</param>
        ///<param name="scene">Currently used scene.</param>
        ///<param name="buttonType">click type that starts and finishes interaction</param>
        ///<param name="idleCursor">The idle cursor.</param>
        ///<param name="hoverCursor">The hover cursor.</param>
        ///<param name="startCursor">The start cursor.</param>
        ///<param name="moveCursor">The move cursor.</param>
        public InteractorMovable(PriorityInfo priority, Scene scene, MouseButtonType buttonType, Cursor idleCursor, Cursor hoverCursor,
            Cursor startCursor, Cursor moveCursor)
            : base(priority, scene, buttonType, idleCursor, hoverCursor, startCursor, moveCursor)
        {
        }

        protected override void Abort(KeyEvent e)
        {
            // Only redraws the scenes; positions already applied by MoveTo during the drag are not
            // undone here.
            UpdateAffectedScenes();
        }

        protected override void OnInteractionStarted(MouseEvent mouseEvent)
        {
            Selectable?.SetSelected();
        }

        protected override bool CanMoveTo(Point p)
        {
            // The candidate is tested at the depth captured at drag start, so the object stays on
            // the same slice plane.
            Point3D patient = MyScene.CanvasToPatient(p + _startDiff, _depth);
            return Movable.CanMoveTo(patient);
        }


        #endregion

        #region Methods (private + protected)

        protected override void MoveToHover(MouseEvent me)
        {
            // move the point in a 2d (orthogonal) direction relative to the slicing on the screen
            Move(me, InteractionStateEnum.Ending);
            // The final move is applied before the capture is released and the finish hook is
            // called.
            base.ReleaseMouseCapture();

            OnInteractionFinished(me);

            UpdateAffectedScenes();
        }

        protected override void MoveToMove(MouseEvent me)
        {
            Move(me, InteractionStateEnum.Updating);
            UpdateScenesInTwoPhases();
        }

        protected override void StartToMove(MouseEvent me)
        {
            base.CaptureMouse();

            // Only the depth output is used; it pins every later canvas to patient conversion for
            // this drag.
            MyScene.PatientToCanvas(Movable.ReferencePoint, out _depth);
            _lastPos = new Point(me.X, me.Y);

            Point pos = new Point(me.X, me.Y);
            SetStartPosition(pos);

            // The starting move uses the offset just set, so the object first lands at its current
            // reference position.
            Move(me, InteractionStateEnum.Starting);

            UpdateScenesInTwoPhases();
        }

        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            // return whether new mouse position is inside of active region (IMovable has to do necessary transformation!)
            return Movable.HitTest(new Point(me.X, me.Y), MyScene.ToleranceMargin);
        }

        protected virtual void Move(MouseEvent me, InteractionStateEnum interactionState)
        {
            var canvasPos = new Point(me.X, me.Y) + _startDiff;

            // Without bounds, only the reference point is clamped to the region of interest, so
            // parts of the object may extend beyond it.
            if (_boundsFunc == null)
            {
                var canvasPosClipped = MyScene.ClipCanvasPositionToROI(canvasPos);

                Point3D posPatient = MyScene.CanvasToPatient(canvasPosClipped, _depth);

                Movable.MoveTo(posPatient);
            }
            else
            {
                // Bounds are clamped as a whole: the object's bounding box is moved by the offset
                // and kept inside the region, and the reference moves by the same corrected
                // amount.
                var reference2D = m_Scene.PatientToCanvas(Movable.ReferencePoint);
                var offset = canvasPos - reference2D;

                // Min and Max throw if the bounds function returns no points.
                var objectBoundsXy = _boundsFunc();
                var objectBoundsList = objectBoundsXy.ToList();
                var objectBoundsAabb = new Rect(
                    new Point(objectBoundsList.Select(p => p.X).Min(), objectBoundsList.Select(p => p.Y).Min()),
                    new Point(objectBoundsList.Select(p => p.X).Max(), objectBoundsList.Select(p => p.Y).Max()));

                var newRef2D = MyScene.ClipCanvasBoundingBoxToROI(reference2D, offset, objectBoundsAabb);

                Point3D newRef3D = MyScene.CanvasToPatient(newRef2D, _depth);

                Movable.MoveTo(newRef3D);
            }
        }


        protected virtual void SetStartPosition(Point pos)
        {
            _startPosition = pos;
            var posF = m_Scene.PatientToCanvas(Movable.ReferencePoint);
            // For example, with the reference at (100,50) and a grab at (90,40), the offset is
            // (10,10).
            _startDiff = posF - _startPosition;
        }

        #endregion
    }
}
