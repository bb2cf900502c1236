using System;
using System.Collections.Generic;
using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A renderer class implementation for XRayMouseScan3DVolume buffers.
    /// </summary>
    public class RendererGroupSurface3DVolumetric : RendererGroupList<Scene3DVolumetric>
    {
        RenderModes3D m_RenderModes;
        readonly RendererGroupList<Scene3DVolumetric> m_MeshRenderers;
    
        #region Constructors

        public RendererGroupSurface3DVolumetric(PriorityInfo priority, Scene3DVolumetric scene) : base(priority, scene)
        {
            // The inner group has the same priority and scene. It holds the actual mesh renderers,
            // and every lifecycle call is forwarded to it.
            m_MeshRenderers = new RendererGroupList<Scene3DVolumetric>(priority, scene);
            // The default is standard alpha blending: source × alpha + destination × (1 − alpha).
            // Example: alpha 0.25 gives 25% surface and 75% background.
            RenderModes = new RenderModes3D();
            RenderModes.AlphaBlendEnable = true;
            RenderModes.SrcBlend = RenderModes3D.BlendFunc.SrcAlpha;
            RenderModes.DstBlend = RenderModes3D.BlendFunc.InvSrcAlpha;
        }
        #endregion

        #region RendererBase Members

        /// <summary>
        /// Must be called by the scene renderer when this renderer is
        /// introduced into the scene 
        /// </summary>
        public override void Initialize()
        {
            m_MeshRenderers.Initialize();
        }

        /// <summary>
        /// Initiate the diplay of the surface
        /// </summary>
        public override void Render()
        {
            // Every mesh renderer that supports IRenderModes gets this group's RenderModes object
            // itself, not a copy, before each frame. Changes made to the group's modes therefore
            // reach all meshes, and per-mesh settings are overwritten.
            foreach (RendererBase renderer in m_MeshRenderers.Renderers)
            {
                IRenderModes ir = renderer as IRenderModes;
                if (ir != null)
                {
                    ir.RenderModes = RenderModes;
                }
            }
            m_MeshRenderers.Render();
        }

        /// <summary>
        /// Must be called by the scene renderer when this renderer is 
        /// removed from the scene
        /// </summary>
        public override void Finish()
        {
            m_MeshRenderers.Finish();
        }

        public override IRenderDevice RenderDevice
        {
            set
            {
                m_MeshRenderers.RenderDevice = value;
            }
        }
        #endregion


        #region IRenderModes Members

        /// <summary>
        /// Returns or sets the current renderer modes that will be applied the 
        /// meshes controlled by this renderer object
        /// </summary>
        public RenderModes3D RenderModes
        {
            get { return m_RenderModes; }
            set { m_RenderModes = value; }
        }
        /// <summary>
        /// Sets the renderer modes to their default values
        /// </summary>
        public void SetDefaultRenderMode()
        {
            // SetDefaults would turn off the blending this group relies on, so the alpha blend
            // settings are applied again afterwards.
            RenderModes.SetDefaults();
            RenderModes.AlphaBlendEnable = true;
            RenderModes.SrcBlend = RenderModes3D.BlendFunc.SrcAlpha;
            RenderModes.DstBlend = RenderModes3D.BlendFunc.InvSrcAlpha;
        }
        #endregion 

        /// <summary>
        /// Returns the list of mesh renderers owned by this groups
        /// </summary>
        public RendererGroupList<Scene3DVolumetric> MeshRenderers
        {
            get { return m_MeshRenderers; }
        }

        /// <summary>
        /// Lists the inner meshes rather than the base list, so callers walking Renderers see the
        /// renderers that are drawn.
        /// </summary>
        public override IEnumerable<RendererBase> Renderers
        {
            get { return m_MeshRenderers.Renderers; }
        }


        #region Destructor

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
            // Finalizer path: the inner group is not touched, because it may already have been
            // finalized.
            base.Dispose(false);
        }

        private void DestroyManaged()
        {
            // The group owns its mesh renderers: disposing the group disposes them too.
            if (m_MeshRenderers != null) ((IDisposable)m_MeshRenderers).Dispose();
        }
        #endregion 
    }
}
