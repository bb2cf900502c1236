/*
 * Renders a scene model's mesh, with an optional texture, through a Direct3D 9 shader effect. The
 * effect is released before each device reset and restored after it. The constructors store the
 * model, texture and ID, then call Create. Create subscribes weak handlers to the engine's static
 * reset events, checks the engine type, takes the device pointer, and loads the compiled effect
 * and its technique. Mesh and texture DX objects are built later on demand. Disposal unsubscribes
 * the handlers, then disposes the mesh, texture and effect.
 */
using System;
using System.Runtime.ExceptionServices;

using HRESULT = System.UInt32;

using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.CppCliLib;

using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
	public unsafe partial class RendererCadCamMesh : GeometryRenderer<Scene3DVolumetric>, IRenderModes
	{
		// internal helpers
		protected MeshDX m_mesh;
		/// <summary>
		/// Created on first use by LazyDXObjectInitialize while null; disposed and set back to null
		/// in OnDisposing.
		/// </summary>
		protected Texture2DDX m_DXTexture;

		protected IDirect3DDevice9 *m_pDevice;
		protected Effect m_Effect;

		/// <summary>
		/// Typed pointer to the technique obtained from m_Effect in Create; the same technique is
		/// made the effect's current one.
		/// </summary>
		protected CadCamTechnique *m_pCurrentTechnique;

		protected ISceneModelCadCamMesh<ITriangleMeshCli> m_SceneModel;
		protected BitmapSource m_Texture;

		public bool swapNormals;
		public bool swapVertexOrdering;

		/// <summary>
		/// Written by ActivateOrthographicCameraProjection; starts as true.
		/// </summary>
		private bool m_UseOrthographicProjection = true;
		private RenderModes3D m_RenderCube;
		private RenderModes3D.Cull m_CullCube;
		private int m_MeshID;

		// internal state
		private bool m_isWireframeRendering = false;

		/// <summary>
		/// Kept in fields so that OnDisposing removes exactly the handler objects that Create added
		/// to the static engine events.
		/// </summary>
		private WeakEventHandler m_OnBeforeDeviceResetHandler;
		private WeakEventHandler m_OnAfterDeviceResetHandler;

		private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererCadCamMesh));

		// constructors

		public RendererCadCamMesh(PriorityInfo prio, Scene3DVolumetric scene, ISceneModelCadCamMesh<ITriangleMeshCli> sceneModel, BitmapSource texture, int meshID)
			:
			base(prio, scene)
		{
			m_MeshID = meshID;
			m_Texture = texture;
			m_SceneModel = sceneModel;
			m_mesh = null;

			swapNormals = false;
			swapVertexOrdering = false;

			// Only this constructor reads the wireframe setting; the texture-less constructor
			// leaves the field at false.
			m_isWireframeRendering = PresentationConfiguration.IsWireframeRendering;

			// If Create throws, the base part is disposed before rethrowing, because the caller
			// never receives the half-built object and so cannot dispose it.
			try
			{
				Create();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		public RendererCadCamMesh(PriorityInfo prio, Scene3DVolumetric scene, ISceneModelCadCamMesh<ITriangleMeshCli> sceneModel, int meshID)
			:
			base(prio, scene)
		{
			m_MeshID = meshID;
			m_Texture = null;
			m_SceneModel = sceneModel;
			m_mesh = null;

			swapNormals = false;
			swapVertexOrdering = false;

			try
			{
				Create();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}



		// properties

		// Render modes !
		public virtual RenderModes3D RenderModes
		{
			get
			{
				return m_RenderCube;
			}
			set
			{
				m_RenderCube = value;
			}
		}


		public RenderModes3D.Cull DisableTextureing
		{
			get
			{
				return m_CullCube;
			}
		}

		public virtual int CompareRenderOrderingWith(RendererBase otherRenderer)
		{
		// Renderers of the same runtime type are ordered by descending opacity, so the more opaque
		// one sorts first. For example, this at 1.0 and the other at 0.5 returns -1. Equal opacity
		// returns 0, and a null or differently typed renderer returns 1.
		if ((otherRenderer != null) && (otherRenderer.GetType() == this.GetType()))
		{
			RendererCadCamMesh other = (RendererCadCamMesh)otherRenderer;
			if (other != null)
				{


					if (other.m_SceneModel.Opacity > m_SceneModel.Opacity)
					{

						return 1;
					}
					else if (other.m_SceneModel.Opacity < m_SceneModel.Opacity)
					{
						return -1;
					}
					else
					{
						return 0;
					}
				}
			}

			return 1;
		}

	
		// public interface

		// render stuff

		public override void RenderToGeometryBuffer()
		{

			// Returns at once, so this renderer adds nothing to the geometry buffer.
			return;
			
		}

		// query

		public override int GetID()
		{
			return m_MeshID;
		}



		public override void ActivateOrthographicCameraProjection(bool activate)
		{
			m_UseOrthographicProjection = activate;
		}


		// helpers


		protected virtual unsafe void Create()
		{
			m_OnBeforeDeviceResetHandler = new WeakEventHandler(new EventHandler(BeforeDeviceReset));
			m_OnAfterDeviceResetHandler = new WeakEventHandler(new EventHandler(AfterDeviceReset));

			RenderEngineDX.OnBeforeDeviceReset += m_OnBeforeDeviceResetHandler;
			RenderEngineDX.OnAfterDeviceReset += m_OnAfterDeviceResetHandler;

			// If the scene's engine is not a RenderEngineDX, Create throws here; the constructor
			// then disposes the base and rethrows.
			if (!(MyScene.RenderDevice.Engine is RenderEngineDX))
			{
				throw new Exception("RendererMesh requires a RenderEngineDX");
			}

			// The device comes from the static RenderEngineDX.D3DDevice, not from the scene's
			// engine instance.
			m_pDevice = (IDirect3DDevice9*)RenderEngineDX.D3DDevice;


			RenderModes = new RenderModes3D();
			m_CullCube = RenderModes3D.Cull.CullCCW;

			m_pCurrentTechnique = null;

			// Loads the compiled effect file and makes its CadCam technique current, keeping the
			// typed pointer in m_pCurrentTechnique.
			m_Effect = new Effect(m_pDevice, "CadCamShaders.fxo");

			CadCamTechnique* pTechnique = m_Effect.GetCadCamTechnique();
			m_pCurrentTechnique = pTechnique;
			m_Effect.CurrentTechnique = (TechniqueBase*)pTechnique;

		}

		/// <summary>
		/// The two checks are independent, so a missing texture is still created when the mesh
		/// already exists.
		/// </summary>
		protected void LazyDXObjectInitialize()
		{
			if (m_mesh == null)
				CreateDXMesh();

			if (m_DXTexture == null)
				CreateDXTexture();
		}

		/// <summary>
		/// Both reset handlers skip their call once the effect has been disposed and set to null.
		/// </summary>
		protected void BeforeDeviceReset(object sender, EventArgs args)
		{
			if (m_Effect != null)
				m_Effect.OnLostDevice();
		}
		
		protected void AfterDeviceReset(object sender, EventArgs args)
		{
			if (m_Effect != null)
				m_Effect.OnResetDevice();
		}
		
		/// <summary>
		/// OnDisposing runs only when disposing is true; the finalizer path calls only OnFinalize.
		/// In both paths base.Dispose sits in finally, so it runs even when the cleanup throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions] protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					OnDisposing();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				try
				{
					OnFinalize();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		private void OnDisposing()
		{
			RenderEngineDX.OnBeforeDeviceReset -= m_OnBeforeDeviceResetHandler;
			RenderEngineDX.OnAfterDeviceReset -= m_OnAfterDeviceResetHandler;

			// Each member is set to null after disposal, so a repeated call skips it.
			if (m_mesh != null)
				m_mesh.Dispose();
			m_mesh = null;

			if (m_DXTexture != null)
				m_DXTexture.Dispose();
			m_DXTexture = null;

			if (m_Effect != null)
				m_Effect.Dispose();
			m_Effect = null;

			OnFinalize();
		}
	}
}
