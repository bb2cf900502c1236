/*
 * Keeps a scene model's own lists of interactors and renderers, and copies each add and remove
 * into a target interactor group and a target renderer group. The constructor registers the model
 * with its Scene, and Dispose unregisters it. Activate subscribes to the scene's begin-rendering
 * event and runs the subclass's OnActivate. Deactivate and Dispose remove and dispose every
 * interactor and renderer and unsubscribe from that event.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
	public abstract class SceneModelBase : IDisposable
	{
		protected List<InteractorBase> m_Interactors;

		protected List<RendererBase> m_Renderers;

		private InteractorGroup _targetInteractorGroup;

		private RendererGroupList _targetRendererGroup;

		public InteractorGroup TargetInteractorGroup
		{
			get
			{
				return _targetInteractorGroup;
			}
			set
			{
				// The group may change only while the list is empty, because removal always goes
				// through the current group, which may not hold interactors added to an earlier
				// group.
				if (m_Interactors.Count > 0)
				{
					throw new InvalidOperationException("TargetInteractorGroup can only be changed, if SceneModel has currently no interactors.");
				}
				_targetInteractorGroup = value;
			}
		}

		public RendererGroupList TargetRendererGroup
		{
			get
			{
				return _targetRendererGroup;
			}
			set
			{
				if (m_Renderers.Count > 0)
				{
					throw new InvalidOperationException("TargetRendererGroup can only be changed, if SceneModel has currently no renderers.");
				}
				_targetRendererGroup = value;
			}
		}

		public PriorityInfo RendererPriority { get; private set; }

		public PriorityInfo InteractorPriority { get; private set; }

		public Scene Scene { get; }

		public bool IsActive { get; private set; }

		public bool EnableInteracting { get; set; }

		public bool ForceSynchronousProjectionImageGeneration { get; set; }

		public bool ForceProjectionImageGeneration { get; set; }

		protected SceneModelBase(SceneModelConfigBase config)
		{
			m_Interactors = new List<InteractorBase>();
			m_Renderers = new List<RendererBase>();
			RendererPriority = config.RendererPriority;
			InteractorPriority = config.InteractorPriority;
			Scene = config.Scene;
			ForceProjectionImageGeneration = true;
			_targetRendererGroup = config.TargetRendererGroup;
			_targetInteractorGroup = config.TargetInteractorGroup;
			// Every constructed model stays in the scene's list until Dispose removes it.
			Scene.SceneModels.Add(this);
		}

		protected internal virtual void AddInteractor(InteractorBase interactor)
		{
			m_Interactors.Add(interactor);
			TargetInteractorGroup.AddInteractor(interactor);
		}

		protected internal virtual void AddRenderer(RendererBase renderer)
		{
			m_Renderers.Add(renderer);
			TargetRendererGroup.AddRenderer(renderer);
		}

		protected internal virtual void RemoveRenderer(RendererBase renderer)
		{
			TargetRendererGroup.RemoveRenderer(renderer);
			m_Renderers.Remove(renderer);
			renderer.Dispose();
		}

		public void Activate()
		{
			// Repeated calls do nothing, so the handler is subscribed at most once per activation.
			if (!IsActive)
			{
				IsActive = true;
				Scene.Rendering.BeginRenderingEvent += OnBeginRendering;
				OnActivate();
			}
		}

		public void Deactivate()
		{
			if (IsActive)
			{
				IsActive = false;
				// Interactors and renderers are gone before the subclass's OnDeactivate runs.
				RemoveAllInteractors();
				RemoveAllRenderers();
				Scene.Rendering.BeginRenderingEvent -= OnBeginRendering;
				OnDeactivate();
			}
		}

		internal void RemoveAllInteractors()
		{
			// This skips the virtual RemoveInteractor, so overrides of it are not called here; the
			// list is cleared once after the loop, because it cannot change during enumeration.
			foreach (InteractorBase mInteractor in m_Interactors)
			{
				TargetInteractorGroup.RemoveInteractor(mInteractor);
				mInteractor.Dispose();
			}
			m_Interactors.Clear();
		}

		internal void RemoveAllRenderers()
		{
			// The loop runs backwards because RemoveRenderer removes from m_Renderers; with 3
			// renderers it removes index 2, then 1, then 0, so each remaining index stays valid.
			for (int index = m_Renderers.Count - 1; index >= 0; index--)
			{
				RemoveRenderer(m_Renderers[index]);
			}
		}

		protected internal virtual void RemoveInteractor(InteractorBase interactor)
		{
			TargetInteractorGroup.RemoveInteractor(interactor);
			m_Interactors.Remove(interactor);
			interactor.Dispose();
		}

		protected abstract void OnActivate();

		protected virtual void OnDeactivate()
		{
		}

		protected virtual void OnBeginRendering(object sender, EventArgs eventArgs)
		{
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// This also covers a model disposed while still active, whose handler Deactivate
				// never removed; IsActive is left unchanged.
				Scene.Rendering.BeginRenderingEvent -= OnBeginRendering;
				RemoveAllInteractors();
				RemoveAllRenderers();
				Scene.SceneModels.Remove(this);
			}
		}
	}
}
