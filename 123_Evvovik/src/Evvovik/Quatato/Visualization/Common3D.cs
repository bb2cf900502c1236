/*
 * Contains two scene types. The first is volume-rendering settings that raise an event when the
 * surface switch changes and track a transfer-function-invalid flag. The second is a rotation
 * gizmo made of three rotation circles around one centre. ApplyRotationAround and
 * PreserveCurrentRotationMatrix are forwarded both to the object being rotated and to the circles,
 * so the gizmo turns with it. Activation passes the CAD/CAM rendering controller to each circle,
 * activates the circles and attaches one rotation interactor for all three. Disposal releases the
 * circles before the base class cleans up.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.RenderEngineDX;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Adds a surface on/off switch with change notification, plus a flag recording that the
    /// transfer function needs rebuilding.
    /// </summary>
    public class VolumeRenderingVisSettings : VolumeRenderingVisSettingsBase
    {
        private bool m_SurfaceEnabled;
        public VolumeRenderingVisSettings(VolumeDataProperties volProps)
            : base(volProps)
        {
        }

        public event EventHandler<SurfaceChangedEventArgs> SurfaceChanged;

        /// <summary>
        /// SurfaceChanged fires only when the value actually changes. Setting the same value twice
        /// raises it once.
        /// </summary>
        public bool SurfaceEnabled
        {
            get { return m_SurfaceEnabled; }
            set
            {
                if (m_SurfaceEnabled != value)
                {
                    m_SurfaceEnabled = value;
                    if (SurfaceChanged != null) SurfaceChanged(this, new SurfaceChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Invalidation only sets the flag, and nothing in this class clears it. Whoever reads it
        /// decides when to rebuild.
        /// </summary>
        public override void InvalidateTransferFunction()
        {
            IsTransferFunctionInvalidated = true;
        }

        public bool IsTransferFunctionInvalidated { get; set; }

        /// <summary>
        /// After this runs, every LUT update from the color provider also sets the invalidation
        /// flag, in addition to the immediate invalidation below.
        /// </summary>
        protected override void OnSetBoneRendering()
        {
            LutProviderColor.LutUpdatedEvent += LutUpdated;
            InvalidateTransferFunction();
        }

        private void LutUpdated(object sender, EventArgs e)
        {
            InvalidateTransferFunction();
        }
    }

    /// <summary>
    /// Rotation gizmo that coordinates three rotation circles with the object passed in as
    /// rotatableObject.
    /// </summary>
    public class SceneModel3DRotationControl : SceneModel<Scene3DVolumetric>, ISceneModelRotatable
    {
        static ILog s_Logger = LogManager.GetLogger(typeof(SceneModel3DRotationControl));

        /// <summary>
        /// Fixed at the origin. Point3D is a value type, so each circle receives its own copy.
        /// </summary>
        private Point3D _center;

        private double _radius;

        private bool _isVisible;

        private SceneModelRotationCircle m_xAxisRotatorScene;
        private SceneModelRotationCircle m_yAxisRotatorScene;
        private SceneModelRotationCircle m_zAxisRotatorScene;

        private ICadCamRenderingController m_CadCamRenderingController;

        private ISceneModelRotatable m_rotatableObject;

        /// <summary>
        /// Each circle gets its own config on the same Scene, the shared centre and radius, and
        /// this control as owner.
        /// </summary>
        public SceneModel3DRotationControl(SceneModelConfig<Scene3DVolumetric> config, double radius, ISceneModelRotatable rotatableObject)
            : base(config)
        {
            try
            {
                _isVisible = true;
                m_rotatableObject = rotatableObject;

                _center = new Point3D { X = 0.0, Y = 0.0, Z = 0.0 };

                _radius = radius;

                //Rotation on the green circle = Rotating about X axis.
                var green = new Vector3D(0.39, 0.52, 0.2);
                var xAxis = new Vector3D(0.0f, -1.0f, 0.0f);
                Matrix3D renderXAxisRotationMatrix = new Matrix3D();
                // The first circle's render matrix is a 90-degree turn about -Y. The second circle
                // uses identity, and the third uses -90 degrees about X.
                Quaternion xAxisQuaternion = new Quaternion(new Vector3D(0.0f, -1.0f, 0.0f), 90.0f);
                renderXAxisRotationMatrix.Rotate(xAxisQuaternion);
                m_xAxisRotatorScene = new SceneModelRotationCircle(new SceneModelConfig<Scene3DVolumetric>(Scene), _center, radius, 0.003, new Vector3D(1.0f, 0.0f, 0.0f), xAxis, renderXAxisRotationMatrix, green, this)
                {
                    TorusColor = green
                };

                //Rotation on the red circle = Rotating about Y axis.
                var red = new Vector3D(0.28, 0.50, 0.67);
                var yAxis = new Vector3D(0.0, -1.0, 0.0);
                Matrix3D renderYAxisRotationMatrix = new Matrix3D();
                m_yAxisRotatorScene = new SceneModelRotationCircle(new SceneModelConfig<Scene3DVolumetric>(Scene), _center, radius, 0.003, new Vector3D(0.0f, 0.0f, 1.0f), yAxis, renderYAxisRotationMatrix, red, this)
                {
                    TorusColor = red
                };

                //Rotation on the blue circle = Rotating about Z axis.
                var blue = new Vector3D(0.66, 0.46, 0.035);
                Matrix3D renderZAxisRotationMatrix = new Matrix3D();
                Quaternion zAxisQaternion = new Quaternion(new Vector3D(1.0f, 0.0f, 0.0f), -90.0f);
                renderZAxisRotationMatrix.Rotate(zAxisQaternion);
                var zAxis = new Vector3D(0, -1, 0);
                var blueAxis = new Vector3D(0.0, 0.0, 1.0);
                m_zAxisRotatorScene = new SceneModelRotationCircle(new SceneModelConfig<Scene3DVolumetric>(Scene), _center, radius, 0.003, zAxis, blueAxis, renderZAxisRotationMatrix, blue, this)
                {
                    TorusColor = blue
                };
            }
            catch
            {
                // Releases base state before rethrowing. Any circle already built is not disposed
                // on this path.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Each circle is disposed and then nulled, so a second call skips it and RotateAllBy
        /// becomes a no-op.
        /// </summary>
        private void InternalDispose()
        {
            if (m_xAxisRotatorScene != null)
            {
                m_xAxisRotatorScene.Dispose();
                m_xAxisRotatorScene = null;
            }
            if (m_yAxisRotatorScene != null)
            {
                m_yAxisRotatorScene.Dispose();
                m_yAxisRotatorScene = null;
            }
            if (m_zAxisRotatorScene != null)
            {
                m_zAxisRotatorScene.Dispose();
                m_zAxisRotatorScene = null;
            }

            m_rotatableObject = null;

            // Dispose fields
            if (this.m_CadCamRenderingController != null)
            {
                this.m_CadCamRenderingController = null;
            }
        }

        #region ISceneModelRotatable Members

        public virtual void SetInitialRotation(Matrix3D initialRotation)
        {
        }

        /// <summary>
        /// The same axis and angle go to the rotated object and to all three circles, which keeps
        /// the gizmo aligned with the object.
        /// </summary>
        public virtual void ApplyRotationAround(Vector3D rotationAxis, double angle)
        {
            m_rotatableObject.ApplyRotationAround(rotationAxis, angle);
            m_xAxisRotatorScene.ApplyRotationAround(rotationAxis, angle);
            m_yAxisRotatorScene.ApplyRotationAround(rotationAxis, angle);
            m_zAxisRotatorScene.ApplyRotationAround(rotationAxis, angle);
        }

        /// <summary>
        /// The rotated object always commits its rotation. A circle is skipped only if it is the
        /// sender.
        /// </summary>
        public virtual void PreserveCurrentRotationMatrix(IRotatable sender)
        {
            m_rotatableObject.PreserveCurrentRotationMatrix(sender);

            if (sender != m_xAxisRotatorScene) m_xAxisRotatorScene.PreserveCurrentRotationMatrix();
            if (sender != m_yAxisRotatorScene) m_yAxisRotatorScene.PreserveCurrentRotationMatrix();
            if (sender != m_zAxisRotatorScene) m_zAxisRotatorScene.PreserveCurrentRotationMatrix();
        }

        public virtual void SetCadCamRenderingController(ICadCamRenderingController renderingController)
        {
            m_CadCamRenderingController = renderingController;
        }

        /// <summary>
        /// Only the three circles are reset here. m_rotatableObject is not called.
        /// </summary>
        public virtual void ResetRotation()
        {
            m_xAxisRotatorScene.ResetRotation();
            m_yAxisRotatorScene.ResetRotation();
            m_zAxisRotatorScene.ResetRotation();
        }

        #endregion

        /// <summary>
        /// Index 0 drives the third circle, 1 the first and 2 the second. Any other index, or a
        /// call after disposal, does nothing.
        /// </summary>
        public void RotateAllBy(int rotationAxisIndex, double rotationAngle)
        {
            if (m_xAxisRotatorScene != null && m_yAxisRotatorScene != null && m_zAxisRotatorScene != null)
            {
                switch (rotationAxisIndex)
                {
                    case 0:
                        m_zAxisRotatorScene.RotateByAngle(rotationAngle);
                        break;
                    case 1:
                        m_xAxisRotatorScene.RotateByAngle(rotationAngle);
                        break;
                    case 2:
                        m_yAxisRotatorScene.RotateByAngle(rotationAngle);
                        break;
                }
            }
        }

        /// <summary>
        /// The controller held at this moment is the one the circles get. A later
        /// SetCadCamRenderingController call does not reach them.
        /// </summary>
        protected override void OnActivate()
        {
            m_xAxisRotatorScene.SetCadCamRenderingController(m_CadCamRenderingController);
            m_xAxisRotatorScene.Activate();
            m_yAxisRotatorScene.SetCadCamRenderingController(m_CadCamRenderingController);
            m_yAxisRotatorScene.Activate();
            m_zAxisRotatorScene.SetCadCamRenderingController(m_CadCamRenderingController);
            m_zAxisRotatorScene.Activate();

            // Interactor rotation, connecting interactor sceneModel to scene
            var rotationInteractor = new InteractorRotatable(InteractorPriority, Scene, m_xAxisRotatorScene, m_yAxisRotatorScene, m_zAxisRotatorScene);
            AddInteractor(rotationInteractor);
        }

        /// <summary>
        /// Only the circles are deactivated here.
        /// </summary>
        protected override void OnDeactivate()
        {
            m_xAxisRotatorScene.Deactivate();
            m_yAxisRotatorScene.Deactivate();
            m_zAxisRotatorScene.Deactivate();
        }

        /// <summary>
        /// The finally block makes sure base cleanup still runs if disposing a circle throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    InternalDispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
