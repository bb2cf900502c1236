using System;
using System.Windows;
using System.Windows.Input;
using Evvovik.Quatato.Visualization.Cursors;
using Cursor = System.Windows.Input.Cursor;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Interactor class for (left-mouse) dragging of rectangles on a <see cref="Scene2DSlice"/>.
    /// Additionally on hovering (without drag), the rectangle changes its look by further state dependent decorators (see <see cref="SceneModelKeyPoints2DSlice"/>.
    /// </summary>
    public abstract partial class InteractorMovableBase : Interactor<Scene>
    {
        #region Variables

        protected Point _lastPos;

        #endregion

        /// <summary>
        /// Gets/sets the focus point that is currently being hovered.
        /// </summary>
        public Evvovik.Quatato.Visualization.SceneModelInterfaces.ISelectable Selectable { get; set; }

        protected IMovable Movable { get; set; }


        #region abstract methods

        protected abstract bool IsMouseOverMovable(MouseEvent me);
        protected abstract void StartToMove(MouseEvent me);
        protected abstract bool CanMoveTo(Point p);

        protected abstract void MoveToHover(MouseEvent me);
        protected abstract void MoveToMove(MouseEvent me);
        protected abstract void Abort(KeyEvent e);


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractorMovableBase"/> class.
        /// </summary>
        /// <param name="priority">Priority of the interactor.</param>
        /// <param name="scene">The local scene for the interaction.</param>
        /// <param name="buttonType">click type that starts and finishes interaction</param>
        /// <param name="idleCursor">The idle cursor.</param>
        /// <param name="hoverCursor">The hover cursor.</param>
        /// <param name="startCursor">The start cursor.</param>
        /// <param name="moveCursor">The move cursor.</param>
        protected InteractorMovableBase(PriorityInfo priority, Scene scene, MouseButtonType buttonType, Cursor idleCursor, Cursor hoverCursor,
            Cursor startCursor, Cursor moveCursor)
            : this(priority, scene, buttonType, () => idleCursor, () => hoverCursor, () => startCursor, () => moveCursor)
        {
        }

        /// <summary>
        /// As above, with cursors worked out again each time a state is entered.
        /// </summary>
        protected InteractorMovableBase(PriorityInfo priority, Scene scene, MouseButtonType buttonType, Func<Cursor> idleCursor, Func<Cursor> hoverCursor,
            Func<Cursor> startCursor, Func<Cursor> moveCursor)
            : base(priority, scene)
        {
            // Delay in milliseconds passed to the base interactor; derived classes may override
            // it, as the focus point interactor sets it to zero.
            _delayedUpdateTime = 350;
            var idle = CreateState(idleCursor, InteractorResponse.NoInterest, "Idle");
            var hover = CreateState(hoverCursor, InteractorResponse.Responsible, "Hover");
            var start = CreateState(startCursor, InteractorResponse.Responsible, "Start");
            var move = CreateState(moveCursor, InteractorResponse.Responsible, "Move");
            // Only the idle state is registered as initial for the select context; every other
            // state is reached through the transitions below.
            SetInitialState(InteractionContexts.SelectContext, idle);

            // enter hover mode when mouse is over rectangle
            CreateTransition<MouseEvent>(idle, hover,
                e => e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && IsMouseOverMovable(e),
                e => MyScene.RenderScene());

            // leave hover mode when mouse cursor leaves
            CreateTransition<MouseEvent>(hover, idle,
                e => e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && !IsMouseOverMovable(e),
                e => MyScene.RenderScene());

            // A press while hovering only arms the drag; nothing moves until the first move event
            // with the button held.
            CreateTransition<MouseEvent>(hover, start,
                e => e.Type == MouseEventType.Down && e.Button == buttonType, OnInteractionStarted);

            // Releasing before any movement returns to hover without calling StartToMove, so no
            // capture or move logic runs for a plain click.
            CreateTransition<MouseEvent>(start, hover,
                e => e.Type == MouseEventType.Up && e.Button == buttonType, OnInteractionFinished);

            // Leaving the view while armed is treated like a release.
            CreateTransition<MouseEvent>(start, hover,
                e => e.Type == MouseEventType.Leave && e.Button == buttonType, OnInteractionFinished);

            // The first move with the button held performs the start work, such as capturing the
            // mouse and recording the start position.
            CreateTransition<MouseEvent>(start, move,
                e => e.Type == MouseEventType.Move && e.Button == buttonType, StartToMove);

            // Moves that fail CanMoveTo match no transition, so the object keeps its last accepted
            // position and the state stays in move.
            CreateTransition<MouseEvent>(move, move,
                e => e.Type == MouseEventType.Move && e.Button == buttonType && CanMoveTo(e), MoveToMove);

            // Releasing after a drag ends the move; subclasses release the mouse capture here.
            CreateTransition<MouseEvent>(move, hover,
                e => e.Type == MouseEventType.Up && e.Button == buttonType, MoveToHover);

            //abort interaction by keyboard event
            CreateTransition<KeyEvent>(move, idle,
                e => e.Type == KeyEventType.KeyDown && e.Key == Key.Escape, Abort);
        }

        #endregion

        #region event calls
        protected virtual void OnInteractionStarted(MouseEvent mouseEvent)
        {
            // nop;
        }


        protected virtual void OnInteractionFinished(MouseEvent mouseEvent)
        {
            // nop;
        }

        /// <summary>
        /// Converts the event to canvas coordinates so subclasses only implement the Point
        /// overload.
        /// </summary>
        protected virtual bool CanMoveTo(MouseEvent me)
        {
            return CanMoveTo(new Point(me.X, me.Y));
        }


        #endregion

    }
}
