/*
 * Adapts a CAD/CAM mesh for display in the volumetric scene. It builds an inner
 * SceneModelCadCamMesh from the mesh supplier's model and texture and points its own output at the
 * scene's surface renderer group. Almost every public member forwards straight to that inner
 * model, so opacity, visibility, vertex and normal handling, texture use, colour and rotation all
 * live there. The adapter keeps its own references only to the volume rendering settings and to
 * the rendering controller it passes on. Deactivation turns the surface off in those settings when
 * they are present and deactivates the inner model; disposal disposes the inner model and drops
 * the controller.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows.Media.Media3D;
    using Evvovik.Quatato.Domain;

    /// <summary>
    /// Wraps a CAD/CAM mesh scene model and renders it within the surface
    /// renderer group of the volumetric scene.
    /// </summary>
    public class SceneModelCadCamMeshAdapter : SceneModel<Scene3DVolumetric>, ISceneModelRotatable
    {
        private int m_meshID;
        private VolumeRenderingVisSettings m_VolumeRenderingSettings;
        private SceneModelCadCamMesh m_SceneModelMesh;
        private Mesh m_MeshSurface;
        private double m_Radius;
        private ICadCamRenderingController m_CadCamRenderingController;

        public SceneModelCadCamMeshAdapter(SceneModelConfig<Scene3DVolumetric> config, Mesh meshSurface, int identifier)
            : base(config)
        {
            bool constructingSuccessful = false;
            try
            {
                m_meshID = identifier;

                // A new config is built from the scene of the given config, so the inner model
                // gets its own config object for the same scene.
                SceneModelConfig<Scene3DVolumetric> sceneModelConfig = new SceneModelConfig<Scene3DVolumetric>(Scene);

                // The inner model is given the same identifier as the adapter.
                m_SceneModelMesh = new SceneModelCadCamMesh(sceneModelConfig, meshSurface.MeshSupplier.Model,
                    meshSurface.MeshSupplier.Texture, identifier);
                m_MeshSurface = meshSurface;

                // Output goes to the scene's SurfaceRendererGroup, which RendererGroup3DVolumetric
                // runs after its scene objects and before the volume renderer.
                TargetRendererGroup = Scene.RendererGroup.SurfaceRendererGroup;
                // The container centre offset is taken once, from the inner model's centre at
                // construction.
                ContainerCenterOffset = m_SceneModelMesh.Center;
                m_CadCamRenderingController = null;
                constructingSuccessful = true;
            }
            finally
            {
                // On failure, the base part is disposed before the exception leaves the
                // constructor.
                if (constructingSuccessful == false)
                {
                    base.Dispose(true);
                }
            }
        }

        #region Volume Rendering Settings

        public VolumeRenderingVisSettings VolumeRenderingSettings
        {
            get
            {
                // May stay null, and OnDeactivate checks for that before using it.
                return m_VolumeRenderingSettings;
            }
            set
            {
                m_VolumeRenderingSettings = value;
            }
        }

        #endregion Volume Rendering Settings
        #region SceneModelCadCamMesh properties proxy

        public virtual double Opacity
        {
            get
            {
                // The proxy members read and write the inner model directly. After Dispose that
                // field is null, so using them then throws NullReferenceException.
                return m_SceneModelMesh.Opacity;
            }
            set
            {
                m_SceneModelMesh.Opacity = value;
            }
        }

        public virtual double Radius
        {
            get
            {
                return m_SceneModelMesh.Radius;
            }
            set
            {
                m_SceneModelMesh.Radius = value;
            }
        }

        public virtual bool Visible
        {
            get
            {
                return m_SceneModelMesh.Visible;
            }
            set
            {
                m_SceneModelMesh.Visible = value;
            }
        }

        public virtual bool SwapVertexOrdering
        {
            get
            {
                return m_SceneModelMesh.SwapVertexOrdering;
            }
            set
            {
                m_SceneModelMesh.SwapVertexOrdering = value;
            }
        }

        public virtual bool SwapNormals
        {
            get
            {
                return m_SceneModelMesh.SwapNormals;
            }
            set
            {
                m_SceneModelMesh.SwapNormals = value;
            }
        }

        public virtual bool UseTexture
        {
            get
            {
                return m_SceneModelMesh.UseTexture;
            }
            set
            {
                m_SceneModelMesh.UseTexture = value;
            }
        }

        public virtual Vector3D Color
        {
            get
            {
                return m_SceneModelMesh.Color;
            }
            set
            {
                m_SceneModelMesh.Color = value;
            }
        }

        public virtual void SetInitialRotation(Matrix3D initialRotation)
        {
            m_SceneModelMesh.SetInitialRotation(initialRotation);
        }

        public virtual void ApplyRotationAround(Vector3D rotationAxis, double angle)
        {
            m_SceneModelMesh.ApplyRotationAround(rotationAxis, angle);
        }

        public virtual void PreserveCurrentRotationMatrix(IRotatable sender)
        {
            m_SceneModelMesh.PreserveCurrentRotationMatrix(sender);
        }

        public virtual void SetCadCamRenderingController(ICadCamRenderingController renderingController)
        {
            // The controller is stored here as well as passed to the inner model, so disposal can
            // drop this reference.
            m_CadCamRenderingController = renderingController;
            m_SceneModelMesh.SetCadCamRenderingController(m_CadCamRenderingController);
        }

        public virtual void ResetRotation()
        {
            m_SceneModelMesh.ResetRotation();
        }

        #endregion SceneModelCadCamMesh properties proxy

        protected override void OnDeactivate()
        {
            if (m_VolumeRenderingSettings != null)
            {
                // Surface display in the volume settings is switched off before the inner model is
                // deactivated.
                m_VolumeRenderingSettings.SurfaceEnabled = false;
            }

            m_SceneModelMesh.Deactivate();
        }

        protected override void Dispose(bool disposing)
        {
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

            base.Dispose(false);
        }

        private void DisposeManagedResources()
        {
            if (m_SceneModelMesh != null)
            {
                m_SceneModelMesh.Dispose();
            }

            m_SceneModelMesh = null;

            // The controller is only dereferenced, not disposed, because the adapter received it
            // from outside through SetCadCamRenderingController.
            if (m_CadCamRenderingController != null)
            {
                m_CadCamRenderingController = null;
            }
        }

    }
}
