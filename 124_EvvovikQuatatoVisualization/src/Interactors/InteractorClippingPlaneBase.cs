/*
 * Abstract base for an interactor that drives clipping-plane manipulation through a four-state
 * machine: idle, hover, start and move. Mouse moves with no button pressed switch between idle and
 * hover according to the subclass's hit test. Pressing the configured button in hover enters
 * start. Dragging enters move and calls MoveClipPlane on every move event. Release returns to
 * hover or idle depending on whether the pointer is still over the plane. Subclasses supply the
 * hit test and every transition action, and share the plane through the ClippingPlane property.
 */
using System.Windows.Input;

using Evvovik.Quatato.Visualization.Clipping;
namespace Evvovik.Quatato.Visualization.Interactors
{
	//==============================================================================================
	public abstract class InteractorClippingPlaneBase : Interactor<Scene>
	{
		/// <summary>
		/// Backing field for ClippingPlane; nothing in this class sets it, so subclasses must
		/// assign it.
		/// </summary>
		private IClippingPlane clippingPlane;
		//==============================================================================================
		//==============================================================================================
		//==============................T O R S O        ['..'|a.b('..')|a->m('..'|p)]
		public InteractorClippingPlaneBase (PriorityInfo priority, Scene scene, MouseButtonType buttonType, Cursor idleCursor, Cursor hoverCursor, Cursor startCursor, Cursor moveCursor)
		  	 : base(priority, scene)
		{
		   	 InteractionState idle = CreateState(idleCursor, InteractorResponse.None);
		   	 // Only idle answers InteractorResponse.None; hover, start and move all answer EatAll.
		   	 InteractionState hover = CreateState(hoverCursor, InteractorResponse.EatAll);
		   	 InteractionState start = CreateState(startCursor, InteractorResponse.EatAll);
		   	 InteractionState move = CreateState(moveCursor, InteractorResponse.EatAll);
		   	 // Idle is the starting state, registered for InteractionContexts.SelectContext.
		   	 SetInitialState(InteractionContexts.SelectContext, idle);
		   	 // Hover detection only runs on button-less moves, so holding any button while moving
		   	 // never enters or leaves hover from here.
		   	 CreateTransition<MouseEvent>(idle, hover, (MouseEvent e) => (e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && IsMouseOverClippingPlane(e)), this.IdleToHover);
		   	 CreateTransition<MouseEvent>(hover, idle, (MouseEvent e) => (e.Type == MouseEventType.Move && e.Button == MouseButtonType.None && !(IsMouseOverClippingPlane(e))), this.BackToIdle);
		   	 // Only the button given to the constructor starts an interaction; other buttons leave
		   	 // the machine in hover.
		   	 CreateTransition<MouseEvent>(hover, start, (MouseEvent e) => (e.Type == MouseEventType.Down && e.Button == buttonType), this.HoverToStart);
		   	 // A release before any move goes back to hover without MoveClipPlane ever being
		   	 // called, but FinishInteraction still runs.
		   	 CreateTransition<MouseEvent>(start, hover, (MouseEvent e) => (e.Button == buttonType && e.Type == MouseEventType.Up), this.FinishInteraction);
		   	 CreateTransition<MouseEvent>(start, hover, (MouseEvent e) => (e.Type == MouseEventType.Cancel && e.Button == buttonType), this.FinishInteraction);
		   	 // After a drag, the hit test at release decides whether the machine lands in hover or
		   	 // idle.
		   	 CreateTransition<MouseEvent>(move, hover, (MouseEvent e) => (e.Type == MouseEventType.Up && e.Button == buttonType && IsMouseOverClippingPlane(e)), this.FinishInteraction);
		   	 // When the pointer ends off the plane, FinishInteraction runs first, then BackToIdle.
		   	 CreateTransition<MouseEvent>(move, idle, (MouseEvent e) => (e.Type == MouseEventType.Up && e.Button == buttonType && !(IsMouseOverClippingPlane(e))), (MouseEvent me) => { FinishInteraction(me); BackToIdle(me); });
		   	 // The first drag move leaves start, and the self-loop below calls MoveClipPlane for
		   	 // every further move while the button is held.
		   	 CreateTransition<MouseEvent>(start, move, (MouseEvent e) => (e.Type == MouseEventType.Move && e.Button == buttonType), this.MoveClipPlane);
		   	 CreateTransition<MouseEvent>(move, move, (MouseEvent e) => (e.Type == MouseEventType.Move && e.Button == buttonType), this.MoveClipPlane);
		   	 // Escape is only handled in move; it skips FinishInteraction and goes straight to
		   	 // idle through Abort.
		   	 CreateTransition<KeyEvent>(move, idle, (KeyEvent e) => (e.Type == KeyEventType.Down && e.Key == Key.Escape), this.Abort);
		}
		//==============================================================================================
		protected IClippingPlane ClippingPlane { set { clippingPlane = value; } get { return clippingPlane; } }
		/// <summary>
		/// Hit test consulted by the idle/hover transitions and by both release-after-drag
		/// transitions.
		/// </summary>
		protected abstract bool IsMouseOverClippingPlane(MouseEvent me);
		protected abstract void BackToIdle(MouseEvent me);
		protected abstract void IdleToHover(MouseEvent me);
		protected abstract void HoverToStart(MouseEvent me);
		protected abstract void FinishInteraction(MouseEvent me);
		protected abstract void MoveClipPlane(MouseEvent me);
		protected abstract void Abort(KeyEvent e);
		//==============================================================================================
		//==============================================================================================
		//==============================================================================================
	}
}
