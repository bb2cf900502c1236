/*
 * Holds the four renderer sets of the volumetric scene and passes lifecycle calls to them in one
 * fixed order: scene object renderers, the surface renderer group, the volume renderer, then the
 * overlay renderers. The constructor creates the two lists and the surface group. The volume
 * renderer slot starts empty and is filled or cleared from outside through VolumeRenderer, which
 * SceneModelVolume3D does when it adds or removes its renderer. Initialize, Finish and the
 * RenderDevice setter each walk the children in that order and skip a null surface group or volume
 * renderer. Dispose releases every child and sets its field to null.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Collections.Generic;
    using log4net;

    /// <summary>
    /// Renderer group for the Volumetric Scene (Scene3DVolumetric).
    /// Contains the scene object renderers, the Surface Renderers, the Volume Renderer and the overlay renderers.
    /// </summary>
    public class RendererGroup3DVolumetric : RendererGroupBase<Scene3DVolumetric>
    {
        protected static ILog s_Logger = LogManager.GetLogger(typeof(RendererGroup3DVolumetric));
        /// <summary>
        /// Optional: null until a renderer is assigned through VolumeRenderer, so every use of it
        /// checks for null first.
        /// </summary>
        private RendererVolume3D m_VolumeRenderer;
        private RendererGroupList m_SceneObjectsRG;
        private RendererGroupList m_OverlayObjectsRG;
        private RendererGroupSurface3DVolumetric m_SurfaceRendererGroup;

        public RendererGroup3DVolumetric(PriorityInfo priority, Scene3DVolumetric scene)
            : base(priority, scene)
        {
            // If creating any child throws, the flag stays false and the finally block disposes
            // the base part before the exception leaves the constructor.
            bool constructedSuccessfully = false;
            try
            {
                // All three children get priority 0.0 and share this group's scene.
                m_SceneObjectsRG = new RendererGroupList(new PriorityInfo(0.0), scene);
                m_OverlayObjectsRG = new RendererGroupList(new PriorityInfo(0.0), scene);
                m_SurfaceRendererGroup = new RendererGroupSurface3DVolumetric(new PriorityInfo(0.0), scene);

                constructedSuccessfully = true;
            }
            finally
            {
                if (constructedSuccessfully == false)
                {
                    base.Dispose(true);
                }
            }
        }

        #region Properties
        public RendererVolume3D VolumeRenderer
        {
            get { return m_VolumeRenderer; }
            // Assigning replaces the slot without disposing the renderer it held before.
            set { m_VolumeRenderer = value; }
        }

        public RendererGroupSurface3DVolumetric SurfaceRendererGroup
        {
            get { return m_SurfaceRendererGroup; }
        }

        public RendererGroupList SceneObjectsRendererGroup
        {
            get { return m_SceneObjectsRG; }
        }

        public RendererGroupList OverlayObjectsRendererGroup
        {
            get { return m_OverlayObjectsRG; }
        }

        #endregion
        #region Methods

        #region Initialize

        public override void Initialize()
        {
            m_SceneObjectsRG.Initialize();
            if (SurfaceRendererGroup != null)
            {
                SurfaceRendererGroup.Initialize();
            }
            if (VolumeRenderer != null)
            {
                VolumeRenderer.Initialize();
            }
            m_OverlayObjectsRG.Initialize();
        }

        public override void Finish()
        {
            m_SceneObjectsRG.Finish();
            if (SurfaceRendererGroup != null)
            {
                SurfaceRendererGroup.Finish();
            }
            if (VolumeRenderer != null)
            {
                VolumeRenderer.Finish();
            }
            m_OverlayObjectsRG.Finish();
        }

        #endregion

        #region IRendererGroup Members

        public override VelnoLin.Tools.Domain.Core.IRenderDevice RenderDevice
        {
            // Only the children present at the time of the call receive the device, so a volume
            // renderer assigned later is not updated by this setter.
            set
            {
                m_SceneObjectsRG.RenderDevice = value;
                if (SurfaceRendererGroup != null)
                {
                    SurfaceRendererGroup.RenderDevice = value;
                }
                if (VolumeRenderer != null)
                {
                    VolumeRenderer.RenderDevice = value;
                }
                m_OverlayObjectsRG.RenderDevice = value;
            }
        }

        #region Renderers

        public override IEnumerable<RendererBase> Renderers
        {
            get { throw new System.NotImplementedException("RendererGroup3DVolumetric.Renderers"); }
        }

        #endregion Renderers

        #endregion IRendererGroup Members

        protected override void Dispose(bool disposing)
        {
            // Children are released first, and the finally block makes sure base.Dispose(true)
            // still runs if a child throws. The return keeps the non-disposing path from running
            // as well.
            if (disposing)
            {
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            try
            {
                DisposeUnmanagedResources();
            }
            finally
            {
                base.Dispose(false);
            }
        }

        private void DisposeManagedResources()
        {
            // Each child is disposed and its field set to null, so a second Dispose call finds
            // nothing left to release.
            if (m_SceneObjectsRG != null)
            {
                m_SceneObjectsRG.Dispose();
                m_SceneObjectsRG = null;
            }

            if (VolumeRenderer != null)
            {
                VolumeRenderer.Dispose();
                // SceneModelVolume3D.RemoveRenderer clears this slot before it disposes its
                // renderer, so a renderer removed that way is not disposed a second time here.
                VolumeRenderer = null;
            }

            if (m_SurfaceRendererGroup != null)
            {
                m_SurfaceRendererGroup.Dispose();
                m_SurfaceRendererGroup = null;
            }

            if (m_OverlayObjectsRG != null)
            {
                m_OverlayObjectsRG.Dispose();
                m_OverlayObjectsRG = null;
            }

            // The managed path also runs the unmanaged step, so both paths end with it.
            DisposeUnmanagedResources();
        }

        private void DisposeUnmanagedResources()
        {
        }

        #endregion
    }
}
