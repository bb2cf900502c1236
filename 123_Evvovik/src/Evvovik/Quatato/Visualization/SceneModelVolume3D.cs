/*
 * Scene model for a volume shown in 3D. It holds the volume's ID and its volume rendering
 * settings, and on activation creates one RendererVolume3D for them. Its AddRenderer and
 * RemoveRenderer accept only RendererVolume3D and keep the scene group's VolumeRenderer slot in
 * step with the renderer list. A SceneModelBoundingBox with the same config is built alongside it
 * and activated too when the configuration asks for bounding boxes.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using Domain;
    using VelnoLin.Tools.Domain.Core;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Utilities;
    
    /// <summary>
    /// Provides rendering of volume data as 3D.
    /// </summary>
    public class SceneModelVolume3D : SceneModel<Scene3DVolumetric>
    {
        #region Fields

        private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(SceneModelVolume3D));
        private System.Windows.Media.Media3D.Vector3D m_ClippingPlane;
        private System.Guid m_VolumeID;
        private VelnoLin.Tools.Domain.Core.Transformation m_VolumeTransformation;
        private VolumeRenderingVisSettings m_VRSettings;
        private Pen _pen;
        private Transformation _transformation;
        private SceneModelBoundingBox _sceneModelBoundingBox;
        
        #endregion Fields

        #region Constructor

        public SceneModelVolume3D(SceneModelConfig<Scene3DVolumetric> config, Guid volumeID,
                                  VolumeRenderingVisSettings vrSettings)
            : base(config)
        {
            bool constructingSuccessfull = false;
            try
            {
                m_VolumeID = volumeID;
                m_VRSettings = vrSettings;

                // Built here but activated only in OnActivate, and only when
                // PresentationConfiguration.RenderBoundingBox is set.
                _sceneModelBoundingBox = new SceneModelBoundingBox(config);
                constructingSuccessfull = true;
            }
            finally
            {
                if (constructingSuccessfull == false)
                {
                    base.Dispose(true);
                }
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the volume ID.
        /// </summary>
        public Guid VolumeID
        {
            get { return m_VolumeID; }
        }

        /// <summary>
        /// Gets the volume transform.
        /// </summary>
        public Transformation VolumeTransform
        {
            get
            {
                // Cached after the first successful lookup, so later calls return that object
                // without asking the texture manager again.
                if (m_VolumeTransformation != null)
                {
                    return m_VolumeTransformation;
                }

                VolumeScan volScan = DX.TextureManager.GetInstance().GetVolumeScan(m_VolumeID);
                if (volScan != null)
                {
                    m_VolumeTransformation = volScan.CurrentTransform;
                }
                else
                {
                    // When no scan is found the field stays null, so null is returned and the
                    // lookup and warning repeat on the next call.
                    s_Logger.Warn("[SceneModelVolume3D] VolumeTransformation from Texture manager is null!");
                }

                return m_VolumeTransformation;
            }
        }

        /// <summary>
        /// Volume Rendering Visualization settings.
        /// </summary>
        public VolumeRenderingVisSettings VRSettings
        {
            get { return m_VRSettings; }
        }

        public System.Windows.Media.Media3D.Vector3D ClippingPlane
        {
            get { return m_ClippingPlane; }
            set { m_ClippingPlane = value; }
        }
        
        #endregion Properties

        #region Methods

        protected internal override void AddRenderer(RendererBase r)
        {
            RendererVolume3D vr = r as RendererVolume3D;
            if (vr == null)
            {
                // Any other renderer type is rejected before the list or the group is touched.
                throw new ArgumentException("r must be a RendererVolume3D");
            }
            m_Renderers.Add(vr);
            // Puts the renderer into the group, replacing whatever the slot held, so the group's
            // Initialize, Finish and RenderDevice calls reach it.
            Scene.RendererGroup.VolumeRenderer = vr;
        }

        /// <summary>
        /// Disposes r, and clears the group's slot only when it still holds r so the group skips
        /// the volume step.
        /// </summary>
        protected internal override void RemoveRenderer(RendererBase r)
        {
            RendererVolume3D vr = r as RendererVolume3D;
            if (vr == null)
            {
                throw new ArgumentException("r must be VolumeRenderer.");
            }

            m_Renderers.Remove(vr);
            
            RendererVolume3D old = Scene.RendererGroup.VolumeRenderer;
            // Clearing the slot before vr.Dispose means the group's own disposal will not dispose
            // this renderer again.
            if (old == vr)
                Scene.RendererGroup.VolumeRenderer = null;
            vr.Dispose();
        }

        protected override void OnActivate()
        {
            // The renderer's constructor subscribes to VRSettings.SurfaceChanged, so VRSettings
            // must not be null. It also throws InvalidOperationException when the scene's engine
            // is not RenderEngineDX, and then AddRenderer is never reached.
            RendererVolume3D renderer = new RendererVolume3D(Priorities.Renderers[typeof (SceneModelVolume3D)], Scene, this);
            AddRenderer(renderer);
            
            if (PresentationConfiguration.RenderBoundingBox)
            {
                _sceneModelBoundingBox.Activate();
            }
        }

        #endregion Methods
    }
}
