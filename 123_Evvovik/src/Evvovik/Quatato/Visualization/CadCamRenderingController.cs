/*
 * Renders a volumetric scene through a DirectX effect and passes work on to mesh and geometry
 * renderers that callers register. The constructor runs Create, which hooks the engine's static
 * device-reset events, loads the effect and makes its CadCam technique current, then builds a
 * post-processing renderer. Device lost and reset notifications go on to the effect. Activating
 * rotation control switches every registered renderer to orthographic projection. Disposal differs
 * by path: explicit disposal detaches the events, drops the renderer lists and disposes the
 * post-processing renderer and the effect before CleanOriginalResources, while the finalizer path
 * runs only CleanOriginalResources.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Evvovik.Quatato.Visualization.DX;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization {
	public partial class CadCamRenderingController : Renderer<Scene3DVolumetric>, ICadCamRenderingController {
		static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(CadCamRenderingController));
		
		/// <summary>
		/// If anything before created is set throws, the finally block disposes the base so it is
		/// not left half built, and the exception still reaches the caller.
		/// </summary>
		public CadCamRenderingController(PriorityInfo priority, Scene3DVolumetric scene) : base(priority, scene) {
			bool created = false;
			try { 
				m_MeshRenderers = new List<GeometryRenderer>();
				m_GeometryRenderers = new List<GeometryRenderer>();

				
				m_selectedMeshID = -1;

				m_AnnotationsVisible = false;
				
				m_AnnotationsRenderedOnce = false;
				
				PostProcessingRenderer = null;
				
				this.Create();
				created = true;
			}
			finally {
				if(!created) {
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions()]
		protected override
		void Dispose(bool explicitDisposing) {
		    // Each branch calls base Dispose in a finally block, so it runs even if cleanup
		    // throws.
		    if(explicitDisposing) {
				try {
					this.CleanModifiedResources();
				}
				finally {
					base.Dispose(explicitDisposing);
				}
			}
			else {
				try {
					this.CleanOriginalResources();
				}
				finally {
					base.Dispose(explicitDisposing);
				}
			}
		}
		
		//-------------------------------   Clean functions   -------------------------------
		void CleanModifiedResources() {
			// Removes the same wrapper instances that Create stored in fields.
			RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)m_OnBeforeDeviceResetHandler;
			RenderEngineDX.OnAfterDeviceReset -= (EventHandler)m_OnAfterDeviceResetHandler;
			
			// List entries are only set to null, not disposed, so the renderers' own cleanup stays
			// with whoever created them.
			if(null != m_MeshRenderers) {
				for(int i = 0; i < m_MeshRenderers.Count; i++) {
					m_MeshRenderers[i] = null;
				}
				m_MeshRenderers = null;
			}
			if(null != m_GeometryRenderers) {
				for(int i = 0; i < m_GeometryRenderers.Count; i++) {
					m_GeometryRenderers[i] = null;
				}
				m_GeometryRenderers = null;
			}
			
			if(null != this.PostProcessingRenderer) {
				RendererPostProcessing postRenderer = this.PostProcessingRenderer;
				if(null != postRenderer) {
					((IDisposable)postRenderer).Dispose();
				}
				this.PostProcessingRenderer = null;
			}
			if(null != m_Effect) {				
				((IDisposable)m_Effect).Dispose();
				m_Effect = null;
			}
		
			// Runs last, so explicit disposal also covers what the finalizer path cleans.
			this.CleanOriginalResources();
		}
		
		public virtual unsafe void Create() {
			m_OnBeforeDeviceResetHandler = new WeakEventHandler(new EventHandler(BeforeDeviceReset));
			m_OnAfterDeviceResetHandler = new WeakEventHandler(new EventHandler(AfterDeviceReset));
			
			RenderEngineDX.OnBeforeDeviceReset += (EventHandler)m_OnBeforeDeviceResetHandler;
			RenderEngineDX.OnAfterDeviceReset += (EventHandler)m_OnAfterDeviceResetHandler;

			// This check comes after the event subscriptions, so those are already attached when
			// it throws.
			if(!(MyScene.RenderDevice.Engine is RenderEngineDX)) {
				throw new Exception("CadCamRenderingController requires a RenderEngineDX");
			}

			// The device pointer is read from RenderEngineDX.D3DDevice, not from the scene's
			// engine instance checked above.
			global::IDirect3DDevice9* pD3dDevice = (global::IDirect3DDevice9*)RenderEngineDX.D3DDevice;
			m_pDevice = pD3dDevice;
			
			m_pCurrentTechnique = null;
			m_Effect = new Effect(pD3dDevice, "CadCamShaders.fxo");
			
			// Get a pointer to the newly compiled technique
			CadCamTechnique* pTechnique = m_Effect.GetCadCamTechnique();
			this.m_pCurrentTechnique = pTechnique;
			m_Effect.CurrentTechnique = (TechniqueBase*)pTechnique;
			
			this.PostProcessingRenderer = new RendererPostProcessing(new PriorityInfo(1.0), MyScene);
		}

		protected void BeforeDeviceReset(object sender, EventArgs args) {
			// The field is copied to a local so the null check and the call use the same
			// reference.
			Effect effect = m_Effect;
			if(effect != null) {
				effect.OnLostDevice();
			}
		}
		
		protected void AfterDeviceReset(object sender, EventArgs args) {
			Effect effect = m_Effect;
			if(effect != null) {
				effect.OnResetDevice();
			}
		}

		//-------------------------------    Interface   -------------------------------
		public virtual void AddMeshRenderer(GeometryRenderer meshRenderer) {
			// Both lists are null after explicit disposal, so adding then throws
			// NullReferenceException; adding the same renderer twice stores it twice.
			m_MeshRenderers.Add(meshRenderer);
		}
		
		public virtual void AddGeometryRenderer(GeometryRenderer geometryRenderer) {
			m_GeometryRenderers.Add(geometryRenderer);
		}
		
		/// <summary>
		/// Only renderers already added are switched; any added later keep their projection until
		/// this is called again.
		/// </summary>
		public virtual void ActivateRotationControl() {
			m_AnnotationsVisible = true;
			s_Logger.Warn("CadCamRenderingController: annotations set to visible!");
				
			for(int i = 0, lastMeshIdx = m_MeshRenderers.Count; i < lastMeshIdx; i++) {
				m_MeshRenderers[i].ActivateOrthographicCameraProjection(true);
			}
			
			for(int i = 0, lastMeshIdx = m_GeometryRenderers.Count; i < lastMeshIdx; i++) {
				m_GeometryRenderers[i].ActivateOrthographicCameraProjection(true);
			}			
		}
		
		public virtual void SetSelectedMeshID(int meshID) {
			m_selectedMeshID = meshID;
		}
        
		public RendererPostProcessing PostProcessingRenderer { get; set; }

		//-------------------------------    Members   -------------------------------
		unsafe global::IDirect3DDevice9* m_pDevice;
		
		unsafe CadCamTechnique* m_pCurrentTechnique;

		WeakEventHandler m_OnBeforeDeviceResetHandler = null;
		
		WeakEventHandler m_OnAfterDeviceResetHandler = null;

		Effect m_Effect;
		
		List<GeometryRenderer> m_MeshRenderers;
		
		List<GeometryRenderer> m_GeometryRenderers;
		
		int m_selectedMeshID;
		
		bool m_AnnotationsRenderedOnce;
		
		bool m_AnnotationsVisible;
	}
}
