/*
 * Groups the renderers of a ray-cast volume view and orders their work each frame. Without a
 * ray-cast renderer, it draws scene objects and surfaces directly. With one, it first fills a
 * geometry buffer with scene objects and surfaces and then runs the ray caster, optionally through
 * a post-processing stage when anti-aliasing is on. Setting RenderDevice wires the engine's line
 * and point callbacks, rebuilds the depth-map effect and replaces the post-processing renderer,
 * which the anti-aliased path needs. Initialize and Finish pass on to the child renderers that are
 * set, and disposal releases the effect and the post-processing renderer.
 */
using System;
using System.Runtime.ExceptionServices;
using Evvovik.Quatato.Visualization.DX;

namespace Evvovik.Quatato.Visualization
{
    public partial class RendererGroup3DRayCasting : RendererGroup3DVolumetric
    {
        private RendererVolumeRayCasting m_rayCastRenderer;
        private RendererPostProcessing m_postProcessingRenderer;
        private unsafe global::IDirect3DDevice9* m_device;
        private Effect m_Effect;
        private unsafe DepthMapTechnique* m_currentTechnique;
        public RendererGroup3DRayCasting(PriorityInfo priority, Scene3DVolumetric scene)
            : base(priority, scene)
        {
            // If the body throws, the finally block calls base.Dispose(true) directly and the
            // exception continues. A successful run leaves PostProcessingRenderer null until
            // RenderDevice is set.
            bool flag = false;
            try
            {
                PostProcessingRenderer = null;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The disposing path releases the effect and the post-processing renderer and then the
            // base. The finalizer path runs only gaj and then the base, so gaj runs on both paths.
            if (disposing)
            {
                try
                {
                    ReleaseManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            try
            {
                gaj();
            }
            finally
            {
                base.Dispose(false);
            }
        }

        private void ReleaseManagedResources()
        {
            RendererPostProcessing rendererPostProcessing;
            Effect effect = m_Effect;
            if (effect != null)
            {
                effect.Dispose();
                m_Effect = null;
            }
            if (PostProcessingRenderer != null)
            {
                rendererPostProcessing = PostProcessingRenderer;
                if (rendererPostProcessing != null)
                {
                    rendererPostProcessing.Dispose();
                }
                PostProcessingRenderer = null;
            }
            gaj();
        }

        public override void Initialize()
        {
            base.Initialize();
            if (RayCastRenderer != null)
            {
                RayCastRenderer.Initialize();
            }
        }

        public override unsafe void Render()
        {
            // Direct path: the engine's line and point callbacks are cleared, so the
            // geometry-buffer callbacks are not used. Surfaces are then drawn twice with depth
            // test Less, culling CW first and CCW second, so one winding is drawn before the
            // other.
            if (RayCastRenderer == null)
            {
                RenderEngineDX engine = MyScene.RenderDevice.Engine as RenderEngineDX;
                engine.RenderingLines = null;
                engine.RenderingPoints = null;
                SceneObjectsRendererGroup.Render();
                SurfaceRendererGroup.RenderModes.ColorBufferEnable = true;
                SurfaceRendererGroup.RenderModes.ZFunc = RenderModes3D.CompareFunc.Less;
                SurfaceRendererGroup.RenderModes.CullMode = RenderModes3D.Cull.CW;
                SurfaceRendererGroup.Render();
                SurfaceRendererGroup.RenderModes.CullMode = RenderModes3D.Cull.CCW;
                SurfaceRendererGroup.Render();
                return;
            }
            // Geometry-buffer path: the callbacks are installed only when missing, so an existing
            // assignment, such as the one from the RenderDevice setter, is kept.
            RenderEngineDX generic = MyScene.RenderDevice.Engine as RenderEngineDX;
            if (generic.RenderingLines == null)
            {
                generic.RenderingLines = new RenderLinesDelegate(RenderLinesToGeometryBuffer);
            }
            if (generic.RenderingPoints == null)
            {
                generic.RenderingPoints = new RenderLinesDelegate(RenderPointsToGeometryBuffer);
            }
            // The buffer is cleared each frame before scene objects are written into it. Surfaces
            // are written only when the group has at least one mesh renderer, with render modes
            // reset to defaults and redirected to the geometry buffer.
            Module1.ClearGeometryBuffer(generic);
            RenderToGeometryBuffer(generic, SceneObjectsRendererGroup);
            if (SurfaceRendererGroup.MeshRenderers.Count > 0)
            {
                SurfaceRendererGroup.RenderModes.SetDefaults();
                SurfaceRendererGroup.RenderModes.RenderToGeometryBuffer = true;
                RenderToGeometryBuffer(generic, SurfaceRendererGroup);
            }
            // Anti-aliasing needs both the configuration flag and a post-processing renderer. In
            // that case the ray caster renders into the composition colour buffer and
            // post-processing runs after it; otherwise the ray caster renders directly.
            if (PresentationConfiguration.EnableAntiAliasing && PostProcessingRenderer != null)
            {
                RayCastRenderer.RenderModes.SetDefaults();
                RenderToCompositionColorBuffer(generic, RayCastRenderer);
                PostProcessingRenderer.Render();
            }
            else
            {
                RayCastRenderer.RenderModes.SetDefaults();
                RayCastRenderer.Render();
            }
        }
        public override void Finish()
        {
            base.Finish();
            if (RayCastRenderer != null)
            {
                RayCastRenderer.Finish();
            }
            if (PostProcessingRenderer != null)
            {
                PostProcessingRenderer.Finish();
            }
        }

        public RendererVolumeRayCasting RayCastRenderer
        {
            get
            {
                return m_rayCastRenderer;
            }
            set
            {
                m_rayCastRenderer = value;
            }
        }

        public RendererPostProcessing PostProcessingRenderer
        {
            get
            {
                return m_postProcessingRenderer;
            }
            set
            {
                m_postProcessingRenderer = value;
            }
        }

        public override unsafe IRenderDevice RenderDevice
        {
            set
            {
                // The base and the ray-cast renderer receive the device before the engine type is
                // checked, so a non-DirectX engine throws only after they have been updated.
                base.RenderDevice = value;
                if (RayCastRenderer != null)
                {
                    RayCastRenderer.RenderDevice = value;
                }
                RenderEngineDX generic = value.Engine as RenderEngineDX;
                if (generic == null)
                {
                    throw new Exception("RendererGroupRayCasting requires a RenderEngineDX");
                }
                generic.RenderingLines = new RenderLinesDelegate(RenderLinesToGeometryBuffer);
                generic.RenderingPoints = new RenderLinesDelegate(RenderPointsToGeometryBuffer);
                RendererPostProcessing rendererPostProcessing;
                DepthMapTechnique* pTechnique;
                IDirect3DDevice9* pDeviceRaw = (IDirect3DDevice9*)RenderEngineDX.D3DDevice;
                m_device = pDeviceRaw;
                // Any previous effect is disposed before the new one is loaded, so repeated device
                // changes hold a single depth-map effect. The technique pointer is cleared first
                // and stays null if loading throws.
                m_currentTechnique = (DepthMapTechnique*)0;
                if (m_Effect != null)
                {
                    m_Effect.Dispose();
                    m_Effect = null;
                }
                Effect effect = new Effect(pDeviceRaw, "DephtMap.fx");
                m_Effect = effect;
                pTechnique = effect.eux();
                m_currentTechnique = pTechnique;
                m_Effect.CurrentTechnique = (TechniqueBase*)pTechnique;
                // On every device change the old post-processing renderer is disposed and a new
                // one is created for the current scene with priority 1.0.
                if (PostProcessingRenderer != null)
                {
                    rendererPostProcessing = PostProcessingRenderer;
                    if (rendererPostProcessing != null)
                    {
                        rendererPostProcessing.Dispose();
                    }
                }
                PostProcessingRenderer = new RendererPostProcessing(new PriorityInfo(1.0), MyScene);
            }
        }
    }
}
