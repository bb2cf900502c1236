/*
 * Rotates a Scene3D by left-button dragging, using three states built in the constructor: idle,
 * pressed and rotating. A left press captures the mouse and records the pointer position. The
 * first left-button move away from that position can lower the render size limit, and it applies
 * the first rotation step. Each later move adds another step. A left release from pressed or
 * rotating returns to idle, releases the capture, restores the maximum render size and re-renders.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// 3D interactor rotating the scene.
    /// </summary>
    public class InteractorRotation3D : Interactor<Scene3D>
    {
        //# input data
        private Point _lastPos;

        private bool _lowerResolutionDuringInteraction;

        public InteractorRotation3D(PriorityInfo priority, Scene3D scene) : base(priority, scene)
        {
            InteractionState idleState = CreateState(Visualization.Cursors.CustomCursors.Arrow, InteractorResponse.CursorChange);
            // Pressed and rotating share the same cursor and response, so the rotate cursor
            // appears as soon as the button goes down. The two states differ only in the
            // transitions that leave them.
            InteractionState pressedState = CreateState(Visualization.Cursors.CustomCursors.Rotate3D,
                InteractorResponse.CursorChange | InteractorResponse.Responsible);
            InteractionState rotatingState = CreateState(Visualization.Cursors.CustomCursors.Rotate3D,
                InteractorResponse.CursorChange | InteractorResponse.Responsible);
            SetInitialState(InteractionContexts.SelectContext, idleState);
            // set initial vars
            LowerResolutionDuringInteraction = true;
            //# transitions
            this.CreateTransition<MouseEvent>(idleState, pressedState, delegate(MouseEvent e)
            {
                if (e.Type == MouseEventType.Down)
                    if (e.Button == MouseButtonType.Left)
                        return true;
                return false;
            }, Start);
            // Rotation begins only when the pointer has moved off the pressed position, so a click
            // without movement never changes the render size.
            this.CreateTransition<MouseEvent>(pressedState, rotatingState, IsMoveFromLastPosition, StartRotation);
            this.CreateTransition<MouseEvent>(rotatingState, rotatingState,
                delegate(MouseEvent e) { return e.Type == MouseEventType.Move && e.Button == MouseButtonType.Left; },
                Rotate);
            this.CreateTransition<MouseEvent>(rotatingState, idleState,
                delegate(MouseEvent e) { return e.Type == MouseEventType.Up && e.Button == MouseButtonType.Left; },
                Finish);
            // A release with no movement still goes through Finish, which frees the capture taken
            // in Start.
            this.CreateTransition<MouseEvent>(pressedState, idleState,
                delegate(MouseEvent e) { return e.Type == MouseEventType.Up && e.Button == MouseButtonType.Left; },
                Finish);
        }

        /// <summary>
        /// Flag indicating in case of interaction the render resolution should be lowered to increase interaction
        /// speed.
        /// </summary>
        public bool LowerResolutionDuringInteraction
        {
            get { return _lowerResolutionDuringInteraction; }
            set { _lowerResolutionDuringInteraction = value; }
        }

        //# transition methods
        private void Finish(MouseEvent me)
        {
            this.ReleaseMouseCapture();
            // The maximum size is restored even when LowerResolutionDuringInteraction was false.
            m_Scene.RenderDevice.CurrentRenderSizeLimit = SceneExtensions.MaximumRenderSize;
            m_Scene.RenderScene();
        }

        private void Rotate(MouseEvent me)
        {
            Size range = base.MyScene.RenderDevice.CurrentCanvasDimension;
            // For an 800x600 canvas, moving 30 down and 40 right gives x = 90*(30/300) = 9 and y =
            // 180*(40/400) = 18. The rotation therefore grows by (9, 0, 18). Vertical movement
            // feeds the X component and horizontal movement feeds the Z component.
            double x = 90*((me.Y - _lastPos.Y)/(0.5*range.Height));
            double y = 180*((me.X - _lastPos.X)/(0.5*range.Width));
            this.MyScene.Rotation += new Vector3D(x, 0, y);
            // The stored position is kept as is, so each step measures
            // from that position.
            _lastPos = new Point(me.X, me.Y);
        }

        private void Start(MouseEvent me)
        {
            //# save start state
            this.CaptureMouse();
            // The start point is cast to int, while IsMoveFromLastPosition compares it with the
            // event's exact coordinates.
            _lastPos = new Point(((int)me.X), ((int)me.Y));
        }

        private void StartRotation(MouseEvent me)
        {
            if (LowerResolutionDuringInteraction)
                SetRenderResolution();
            Rotate(me);
        }

        private void SetRenderResolution()
        {
            this.MyScene.RenderDevice.CurrentRenderSizeLimit = PresentationConfiguration.InteractionRenderSize;
        }

        //# condition methods
        private bool IsMoveFromLastPosition(MouseEvent e)
        {
            if (e.Type != MouseEventType.Move || e.Button != MouseButtonType.Left)
                return false;
            // The comparison uses exact equality, so any difference at all counts as a move.
            return !_lastPos.Equals(new Point(e.X, e.Y));
        }
    }
}
