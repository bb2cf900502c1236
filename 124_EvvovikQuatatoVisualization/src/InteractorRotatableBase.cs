using System;

using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
	/// <summary>
	/// Rotation handle state machine on the select context: Idle, CircleHover, RotationStart and
	/// Rotate. Subclasses supply the hit test and the handler for each transition, and this base
	/// wires the guards.
	/// </summary>
	public abstract class InteractorRotatableBase : Interactor<Scene>
	{
        #region Abstract Methods

        #region Circle Hover

        /// <summary>
        /// Handles the event when the interactor transitions from the <see cref="InteractionContexts.SelectContext.Idle"/> state
        /// to the <see cref="InteractionContexts.SelectContext.CircleHover"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void IdleToCircleHover(MouseEvent me);

        /// <summary>
        /// Handles the event when the interactor transitions from the <see cref="InteractionContexts.SelectContext.CircleHover"/> state
        /// to the <see cref="InteractionContexts.SelectContext.RotationStart"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void CircleHoverToRotationStart(MouseEvent me);

        /// <summary>
        /// Handles the event when the interactor transition from the <see cref="InteractionContexts.SelectContext.CircleHover"/> state
        /// to the <see cref="InteractionContexts.SelectContext.Idle"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void CircleHoverToIdle(MouseEvent me);

        /// <summary>
        /// Handles the event when the mouse moved and the interactor was in the <see cref="InteractionContexts.SelectContext.CircleHover"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void CircleHoverToHover(MouseEvent me);
        #endregion

        #region RotationStart
        /// <summary>
        /// Handles the event when the interactor transitions from the <see cref="InteractionContexts.SelectContext.RotationStart"/>
        /// state to the <see cref="InteractionContexts.SelectContext.CircleHover"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void RotationStartToCircleHover(MouseEvent me);

        /// <summary>
        /// Handles the event when the interactor transitions from the <see cref="InteractionContexts.SelectContext.RotationStart"/> state
        /// to the <see cref="InteractionContexts._Entities.Rotatable3D.RotationContext.Rotate"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void StartToRotate(MouseEvent me);
        #endregion

        #region Rotate
        /// <summary>
        /// Handles the event when the interactor transitions from the <see cref="InteractionContexts._Entities.Rotatable3D.RotationContext.Rotate"/> state
        /// to the <see cref="InteractionContexts.SelectContext.CircleHover"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void RotateTocircleHover(MouseEvent me);

        /// <summary>
        /// Handles the event when the mouse moved and the interactor was in the <see cref="InteractionContexts._Entities.Rotatable3D.RotationContext.Rotate"/> state.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> that triggered the transition.
        /// </param>
        protected abstract void RotateToRotate(MouseEvent me);

        /// <summary>
        /// Called instead of RotateToRotate on a drag move while in Rotate whenever
        /// ReadjustNecessary returns true. The interactor stays in Rotate either way.
        /// </summary>
        protected abstract void ReadjustRotation(MouseEvent me);

        /// <summary>
        /// Evaluated in the guards of both Rotate self-transitions, so it may run once or twice per
        /// move event. It should be free of side effects and give the same answer both times, so
        /// that exactly one of the two transitions matches.
        /// </summary>
        protected abstract bool ReadjustNecessary();

        /// <summary>
        /// Handles the event when the interactor was in the <see cref="InteractionContexts._Entities.Rotatable3D.RotationContext.Rotate"/>
        /// state and a <see cref="KeyEventType.KeyDown"/> event for the <see cref="Key.Escape"/> key was received.
        /// </summary>
        protected abstract void AbortToIdle();
        #endregion

        /// <summary>
        /// Determines whether the mouse event <paramref name="me"/> is over the axis.
        /// </summary>
        /// <param name="me">
        /// The <see cref="MouseEvent"/> to check.
        /// </param>
        /// <returns>
        /// <c>true</c> if mouse event is over the axis, otherwise <c>false</c>.
        /// </returns>
        protected abstract bool IsMouseOverRotatable(MouseEvent me);

        #endregion

        /// <summary>
        /// buttonType is the button that starts and drives the rotation. The right button always
        /// leaves CircleHover, even when buttonType is Right, in which case that guard overlaps the
        /// ones that test buttonType.
        /// </summary>
        public InteractorRotatableBase(PriorityInfo priority, Scene scene, MouseButtonType buttonType, Cursor idleCursor, Cursor hoverCursor, Cursor moveCursor)
            : base(priority, scene)
		{
			// Only Idle passes events on. The other three states consume them and capture the
			// mouse, so the drag keeps arriving after the pointer leaves the handle.
			var idle = CreateState(idleCursor, InteractorResponse.NoInterest);
			var circleHover = CreateState(hoverCursor, InteractorResponse.Responsible);
			var rotationStart = CreateState(moveCursor, InteractorResponse.Responsible);
			// RotationStart and Rotate share the move cursor, so the user sees no change when the
			// first drag move enters Rotate.
			var rotate = CreateState(moveCursor, InteractorResponse.Responsible);
			SetInitialState(InteractionContexts.SelectContext, idle);

			// Hovering needs no button held, which keeps a drag that began elsewhere from being
			// picked up as a hover.
			CreateTransition<MouseEvent>(idle, circleHover, e => e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && IsMouseOverRotatable(e), IdleToCircleHover);
			CreateTransition<MouseEvent>(circleHover, idle, e => e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && !IsMouseOverRotatable(e), CircleHoverToIdle);
			// A press of the rotation button off the handle drops the hover and returns to Idle.
			CreateTransition<MouseEvent>(circleHover, idle, e => e.Type == MouseEventType.Down && e.Button == buttonType && !IsMouseOverRotatable(e), CircleHoverToIdle);
			CreateTransition<MouseEvent>(circleHover, idle, e => e.Type == MouseEventType.Down && e.Button == MouseButtonType.Right, CircleHoverToIdle);
			CreateTransition<MouseEvent>(circleHover, circleHover, e => e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && IsMouseOverRotatable(e), CircleHoverToHover);
			CreateTransition<MouseEvent>(circleHover, rotationStart, e => e.Type == MouseEventType.Down && e.Button == buttonType && IsMouseOverRotatable(e), CircleHoverToRotationStart);
			// A release off the handle matches no RotationStart transition, so the state stays in
			// RotationStart. Only a release over the handle, a double click, or a drag move leaves
			// it.
			CreateTransition<MouseEvent>(rotationStart, circleHover, e => e.Type == MouseEventType.Up && e.Button == buttonType && IsMouseOverRotatable(e), RotationStartToCircleHover);
			CreateTransition<MouseEvent>(rotationStart, circleHover, e => e.Type == MouseEventType.DoubleClick && e.Button == buttonType, RotationStartToCircleHover);
			// Any move with the button held starts the rotation, even a move that leaves the
			// handle.
			CreateTransition<MouseEvent>(rotationStart, rotate, e => e.Type == MouseEventType.Move && e.Button == buttonType, StartToRotate);
			CreateTransition<MouseEvent>(rotate, rotate, e => e.Type == MouseEventType.Move && e.Button == buttonType && !ReadjustNecessary(), RotateToRotate);
			CreateTransition<MouseEvent>(rotate, rotate, e => e.Type == MouseEventType.Move && e.Button == buttonType && ReadjustNecessary(), ReadjustRotation);
			// Releasing always returns to CircleHover, even off the handle. The next unpressed
			// move goes on to Idle if the pointer is no longer over it.
			CreateTransition<MouseEvent>(rotate, circleHover, e => e.Type == MouseEventType.Up && e.Button == buttonType, RotateTocircleHover);
			// The wheel and Escape both cancel only from Rotate, go straight to Idle and drop the
			// event argument. In RotationStart neither one has a transition.
			CreateTransition<MouseEvent>(rotate, idle, e => e.Type == MouseEventType.Wheel, e => AbortToIdle());
			CreateTransition<KeyEvent>(rotate, idle, e => e.Type == KeyEventType.KeyDown && e.Key == Key.Escape, e => AbortToIdle());
		}
	}
}
