/*
 * Draws one triangle mesh from a scene model, optionally with a bitmap texture, through a Direct3D
 * 9 device, using the effect loaded from "X-Ray_Mouse.fx". Both constructors store the model and
 * texture and then call Create. Create hooks the engine's device-reset events, takes the device
 * pointer from RenderEngineDX and selects the effect's technique. The two reset handlers let the
 * effect drop and rebuild its device state around a reset. Dispose(true) unhooks the events and
 * disposes mesh, texture and effect, and both Dispose paths call fot.
 */
using System;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Utilities.Helpers;
using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A mesh renderer implementation for XRayMouseScan3DVolume.
    /// </summary>
    public partial class RendererMesh : Renderer<Scene3DVolumetric>, IRenderModes
    {
        private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererMesh));

        /// <summary>
        /// Create assigns a fresh instance here. RendererGroupSurface3DVolumetric.Render later
        /// overwrites it with the group's shared modes, so every mesh in a group draws with the
        /// same blend settings.
        /// </summary>
        RenderModes3D m_RenderModes;
        RenderModes3D.Cull m_DisableTextureing;
        private unsafe IDirect3DTexture9* m_DepthBuffer;
        protected MeshDX m_mesh;
        protected Texture2DDX m_DXTexture;
        protected unsafe IDirect3DDevice9* m_pDevice;
        protected Effect m_Effect;
        protected unsafe XrayMouseTechnique* m_pCurrentTechnique;
        protected ISceneModelMesh<ITriangleMeshCli> m_SceneModel;
        protected System.Windows.Media.Imaging.BitmapSource m_Texture;

        /// <summary>
        /// Only the textured constructor reads the configuration; the untextured constructor leaves
        /// this false.
        /// </summary>
        bool m_isWireframeRendering = false;

        /// <summary>
        /// These are kept in fields because removing a handler from an event needs the same
        /// instance that was added, and DestroyManaged unsubscribes exactly these objects.
        /// </summary>
        private WeakEventHandler m_OnBeforeDeviceResetHandler;
        private WeakEventHandler m_OnAfterDeviceResetHandler;

        public RendererMesh(PriorityInfo prio, Scene3DVolumetric scene, ISceneModelMesh<ITriangleMeshCli> sceneModel, System.Windows.Media.Imaging.BitmapSource texture) : base(prio, scene)
        {
            m_Texture = texture;
            m_SceneModel = sceneModel;
            m_mesh = null;
                        
            m_isWireframeRendering = PresentationConfiguration.IsWireframeRendering;
            // Create runs last, after the model and texture are stored, and throws if the scene's
            // engine is not a RenderEngineDX.
            Create();
        }

        public RendererMesh(PriorityInfo prio, Scene3DVolumetric scene, ISceneModelMesh<ITriangleMeshCli> sceneModel) : base(prio, scene)
        {
            m_Texture = null;
            m_SceneModel = sceneModel;
            m_mesh = null;
            Create();
        }

        #region IRenderModes Members

        public virtual RenderModes3D RenderModes
        {
            get { return m_RenderModes; }
            set { m_RenderModes = value; }
        }
        #endregion

        public RenderModes3D.Cull DisableTextureing
        {
            get { return m_DisableTextureing; }
        }

        public unsafe IDirect3DTexture9* DepthBuffer
        {
            get { return m_DepthBuffer; }
            set { m_DepthBuffer = value; }
        }

        #region Throw Vista3d .h into .cpp Handling
        protected virtual unsafe void Create()
        {
            m_OnBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
            m_OnAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
            RenderEngineDX.OnBeforeDeviceReset += (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset += (EventHandler)m_OnAfterDeviceResetHandler;
            // The device pointer below is read from RenderEngineDX, so any other engine type is
            // rejected here.
            if (!(this.MyScene.RenderDevice.Engine is RenderEngineDX))
            {
                throw new Exception("RendererMesh requires a RenderEngineDX");
            }
            this.m_pDevice = (IDirect3DDevice9*)RenderEngineDX.D3DDevice;
            RenderModes = new RenderModes3D();
            m_DisableTextureing = RenderModes3D.Cull.ByDefault;
            this.m_pCurrentTechnique = null;
            XrayMouseTechnique* pCurrentTechnique = null;
            // The local shares the field's name. It is created and stored in the field, and its
            // technique pointer becomes both m_pCurrentTechnique and the effect's
            // CurrentTechnique, seen through the TechniqueBase* cast.
            Effect m_Effect = new Effect(this.m_pDevice, "X-Ray_Mouse.fx");
            this.m_Effect = m_Effect;
            XrayMouseTechnique* pTechnique = m_Effect.evb();
            pCurrentTechnique = pTechnique;
            this.m_pCurrentTechnique = pTechnique;
            this.m_Effect.CurrentTechnique = (TechniqueBase*)pCurrentTechnique;
        }
        #endregion

        #region Dispose Methods

        /// <summary>
        /// These run around a Direct3D device reset: the effect is told the device is lost before
        /// the reset and reset after it. The null-conditional calls do nothing once DestroyManaged
        /// has cleared m_Effect.
        /// </summary>
        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            this.m_Effect?.OnLostDevice();
        }

        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            this.m_Effect?.OnResetDevice();
        }


        private void DestroyManaged()
        {
            RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (EventHandler)m_OnAfterDeviceResetHandler;

            if (m_mesh != null)
            { ((IDisposable)m_mesh).Dispose(); m_mesh = null; }
            if (m_DXTexture != null)
            { ((IDisposable)m_DXTexture).Dispose(); m_DXTexture = null; }
            if (this.m_Effect != null)
            { ((IDisposable)m_Effect).Dispose(); this.m_Effect = null; }
            fot();
        }

        /// <summary>
        /// With disposing true, DestroyManaged runs and base.Dispose(true) follows in finally, even
        /// if cleanup throws. The other path leaves managed objects alone and calls only fot before
        /// base.Dispose(false).
        /// </summary>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyManaged();
                    
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            try
            {
                fot();
            }
            finally
            {
                base.Dispose(false);
            }
        }
        #endregion

    }
}
