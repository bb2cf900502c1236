using System;
using System.Collections.Generic;
using VelnoLin.Tools.Weak;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization.SceneModels
{
	/// <summary>
	/// Base class defining a <see cref="SceneModel{T}"/> that supports selection and interactions like dragging, key presses etc.
	/// </summary>
	public abstract class SceneModelInteractive<T> : SceneModel<T>, ISceneModelInteractive, ISelectable, IDisposable
		where T : Scene
	{
		private bool _isSelected;
		/// <summary>
		/// Handlers are held through weak multicast delegates, so subscribing does not keep the
		/// subscriber alive.
		/// </summary>
		private OwsWeakMulticastDelegate _selectionRequest;
		private OwsWeakMulticastDelegate _interactionFinished;
		private OwsWeakMulticastDelegate _interactionCancelled;

		/// <summary>
		/// Indicates whether or not this model is set up to be visible.
		/// </summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// Indicates whether or not this model is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// The hook runs on every assignment, even when the value is unchanged, so
				// overrides must tolerate repeated calls.
				_isSelected = value;
				OnIsSelectedChanged(value);
			}
		}

		/// <summary>
		/// The event is fired when this model wants to be (auto) selected, e.g. when this model is clicked on.
		/// </summary>
		public event Action SelectionRequest
		{
			// CombineUnique prevents adding the same handler twice, so a repeated subscription
			// fires only once.
			add => _selectionRequest = OwsWeakMulticastDelegate.CombineUnique(_selectionRequest, value);
			remove => _selectionRequest = OwsWeakMulticastDelegate.Remove(_selectionRequest, value);
		}

		/// <summary>
		/// The event is fired when the user has successfully completed the mouse interaction in the views. 
		/// </summary>
		public event EventHandler InteractionFinished
		{
			add => _interactionFinished = OwsWeakMulticastDelegate.CombineUnique(_interactionFinished, value);
			remove => _interactionFinished = OwsWeakMulticastDelegate.Remove(_interactionFinished, value);
		}

		/// <summary>
		/// The event is fired when the user has cancelled the mouse interaction in the views. 
		/// </summary>
		public event EventHandler InteractionCancelled
		{
			add => _interactionCancelled = OwsWeakMulticastDelegate.CombineUnique(_interactionCancelled, value);
			remove => _interactionCancelled = OwsWeakMulticastDelegate.Remove(_interactionCancelled, value);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="config">The optional config that is to be applied.</param>
		protected SceneModelInteractive(SceneModelConfig<T> config) : base(config)
		{
		}

		/// <summary>
		/// Override this method if you need specific (de)initialization, e.g. for releasing resources
		/// that are not required while this model is not selected.
		/// </summary>
		protected virtual void OnIsSelectedChanged(bool isSelected)
		{
		}

		/// <summary>
		/// Set this model to be selected, effectively firing the <see cref="SelectionRequest"/>-Event.
		/// </summary>
		public virtual void SetSelected()
		{
			// The flag is set before the event fires, so SelectionRequest handlers already see
			// IsSelected as true.
			IsSelected = true;
			_selectionRequest?.InvokeSafe();
		}

		/// <summary>
		/// True, if a running interaction is able to be finished (<see cref="Finish"/>).
		/// </summary>
		public virtual bool InteractionCanBeFinished => true;

		/// <summary>
		/// Indicates the start of an interaction of this model by the user via mouse and/or keyboard.
		/// </summary>
		public virtual void StartInteraction()
		{
		}

		/// <summary>
		/// Indicates the successful end of an interaction of this model by the user via mouse and/or keyboard.
		/// </summary>
		public virtual void Finish()
		{
			// The scene always returns to the select context, whether the interaction ends as
			// finished or cancelled.
			Scene.Interaction.Context.Current = InteractionContexts.SelectContext;
			// When InteractionCanBeFinished is false, Finish raises InteractionCancelled instead
			// of InteractionFinished, and never both.
			if (InteractionCanBeFinished)
				_interactionFinished?.InvokeSafe(this, EventArgs.Empty);
			else
				_interactionCancelled?.InvokeSafe(this, EventArgs.Empty);
		}

		#region ISceneModelInteractive explicit
		/// <summary>
		/// Explicit members route the interface through the protected members of the base model.
		/// </summary>
		Scene ISceneModelInteractive.Scene => Scene;
		void ISceneModelInteractive.Activate() => Activate();
		void ISceneModelInteractive.Deactivate() => Deactivate();
		#endregion
	}
}
