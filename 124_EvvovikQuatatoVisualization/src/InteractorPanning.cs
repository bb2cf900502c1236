/*
 * Turns a right-button drag into panning of the scene, using a small state machine built in the
 * constructor. A right press moves from idle to a prepare state and captures the mouse. The first
 * move to a different point enters panning, and each later move inside the framebuffer pans the
 * scene by the pointer delta. Moves outside the framebuffer switch to an outside state that only
 * tracks the pointer. Releasing the right button from either panning state returns to idle. All
 * handlers share the recorded position and its dirty flag to compute deltas.
 */
using System.Windows;
using System.Windows.Input;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorPanning : Interactor<Scene>
    {
        /// <summary>
        /// True when _currentPosition holds no usable reference point. It is set on each return to
        /// idle and cleared once a position is recorded.
        /// </summary>
        private bool _currentPositionIsDirty = true;
        private Point _currentPosition;

        public InteractorPanning(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
            // Only idle reports NoInterest. The other three states report Responsible for the
            // whole drag.
            var idleState = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest, "idle");
            var panningPrepareState = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.Responsible, "panningPrepare");
            var panningState = CreateState(System.Windows.Input.Cursors.ScrollAll, InteractorResponse.Responsible, "panning");
            var panningOutsideState = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.Responsible, "outside");
            SetInitialState(InteractionContexts.PreCreateObjectContext, idleState);
            SetInitialState(InteractionContexts.SelectContext, idleState);

            CreateTransition<MouseEvent>(idleState, panningPrepareState,
                                         mouseEvent => mouseEvent.Button == MouseButtonType.Right &&
                                                       mouseEvent.Type == MouseEventType.Down, IdleToPanningPrepare);

            // A release of any button leaves prepare, not only the right one, so a click without
            // movement ends here without panning.
            CreateTransition<MouseEvent>(panningPrepareState, idleState,
                                         mouseEvent => mouseEvent.Type == MouseEventType.Up,
                                         PanningPrepareToIdle);

            // The move must land on a point other than the one recorded at the press, so a right
            // move that stays at the press point keeps the state in prepare.
            CreateTransition<MouseEvent>(panningPrepareState, panningState,
                                         mouseEvent =>
                                         mouseEvent.Type == MouseEventType.Move &&
                                         mouseEvent.Button == MouseButtonType.Right &&
                                         !_currentPosition.Equals(new Point(mouseEvent.X, mouseEvent.Y)),
                                         PanningPrepareToPanning);

            CreateTransition<MouseEvent>(panningState, panningState,
                                         mouseEvent =>
                                         mouseEvent.Type == MouseEventType.Move &&
                                         mouseEvent.Button == MouseButtonType.Right && !MouseMovedOutside(mouseEvent),
                                         Panning);

            CreateTransition<MouseEvent>(panningState, panningOutsideState,
                                         mouseEvent =>
                                         mouseEvent.Type == MouseEventType.Move &&
                                         mouseEvent.Button == MouseButtonType.Right && MouseMovedOutside(mouseEvent),
                                         PanningOutside);

            // Coming back inside runs PanningOutside rather than Panning, so the position is
            // resynced and the scene does not jump by the distance travelled outside.
            CreateTransition<MouseEvent>(panningOutsideState, panningState,
                                         mouseEvent =>
                                         mouseEvent.Type == MouseEventType.Move &&
                                         mouseEvent.Button == MouseButtonType.Right && !MouseMovedOutside(mouseEvent),
                                         PanningOutside);

            CreateTransition<MouseEvent>(panningState, idleState,
                                         mouseEvent => mouseEvent.Button == MouseButtonType.Right &&
                                                       mouseEvent.Type == MouseEventType.Up, PanningToIdle);

            CreateTransition<MouseEvent>(panningOutsideState, idleState,
                                         mouseEvent => mouseEvent.Button == MouseButtonType.Right &&
                                                       mouseEvent.Type == MouseEventType.Up, PanningToIdle);
        }

        protected virtual void IdleToPanningPrepare(MouseEvent mouseEvent)
        {
            CaptureMouse();
            // The press point is stored only when the flag is dirty, and clearing the flag keeps
            // that point as the reference for the prepare check.
            if (_currentPositionIsDirty)
            {
                _currentPosition = new Point(mouseEvent.X, mouseEvent.Y);
                _currentPositionIsDirty = false;
            }
        }

        protected virtual void PanningPrepareToIdle(MouseEvent mouseEvent)
        {
            ReleaseMouseCapture();
            _currentPositionIsDirty = true;
        }

        protected virtual void PanningPrepareToPanning(MouseEvent mouseEvent)
        {
            // This first move only records the point, so panning starts on the second move. For
            // example, press at (10,10), then move to (12,10), which records (12,10); the next
            // move to (15,11) pans by (3,1).
            _currentPosition = new Point(mouseEvent.X, mouseEvent.Y);
        }

        protected virtual void Panning(MouseEvent mouseEvent)
        {
            var newPosition = new Point(mouseEvent.X, mouseEvent.Y);
            // With no valid reference point, this move only records the position and pans nothing.
            if (_currentPositionIsDirty)
            {
                _currentPosition = newPosition;
                _currentPositionIsDirty = false;
                return;
            }
            // The delta from the previous point to the new one is the pan amount, after which the
            // new point becomes the reference.
            var dir = newPosition - _currentPosition;
            MyScene.BoundedPan(new Vector(dir.X, dir.Y));
            UpdateDirectScenes();
            _currentPosition = newPosition;
        }

        protected virtual void PanningOutside(MouseEvent mouseEvent)
        {
            _currentPosition = new Point(mouseEvent.X, mouseEvent.Y);
        }

        protected virtual void PanningToIdle(MouseEvent mouseEvent)
        {
            // Capture taken on the press is released when the right button is let go.
            ReleaseMouseCapture();
            // Only releases that end an actual drag are marked handled; a click without movement
            // goes through PanningPrepareToIdle and is left unmarked.
            mouseEvent.EventArgs.Handled = true;
            _currentPositionIsDirty = true;
        }

        private bool MouseMovedOutside(MouseEvent mouseEvent)
        {
            var pos = mouseEvent.ToPoint();
            // Inside means 0 <= x < width and 0 <= y < height. With a width of 800, x = 799 is
            // inside and x = 800 is outside.
            return pos.X < 0 || pos.Y < 0 || pos.X >= MyScene.RenderDevice.FramebufferDimension.X ||
                   pos.Y >= MyScene.RenderDevice.FramebufferDimension.Y;
        }
    }
}
