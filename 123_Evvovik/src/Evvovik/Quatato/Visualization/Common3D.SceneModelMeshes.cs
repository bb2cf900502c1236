/*
 * Wraps a triangle mesh held in a geometric model so it can be drawn, placed, picked by ray and
 * x-rayed inside a volumetric 3D scene. SceneModelMesh draws through its own renderer.
 * SceneModelCadCamMesh hands its renderer to a CAD/CAM rendering controller instead, and adds
 * rotation state that is folded into its Transform. In both classes OnActivate builds the renderer
 * and, if interaction is enabled, an x-ray interactor. Until OnActivate has run, DoXray and Radius
 * have no renderer to use. For the CAD/CAM mesh, SetCadCamRenderingController must be called
 * before activation.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.RenderEngineDX;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A generic scene model for rendering and interacting. 
    /// Applicable e.g. for isosurfaces, or for shapes like boxes or spheres.
    /// </summary>
    public class SceneModelMesh : SceneModel<Scene3DVolumetric>, ISceneModelMesh<VelnoLin.Tools.CppCliLib.ITriangleMeshCli>, IXrayable
    {
        #region private members...
        /// <summary>
        /// Holds the mesh data, its material and its placement transform. Transform, MoveTo,
        /// ReferencePoint and HitTest all read or write through it.
        /// </summary>
        protected GeometricModel<VelnoLin.Tools.CppCliLib.ITriangleMeshCli> m_Model;
        protected BitmapSource m_Texture;

        /// <summary>
        /// Last x-ray position, already converted to framebuffer coordinates by DoXray. The Radius
        /// setter replays it.
        /// </summary>
        protected Point m_currentPoint;
        protected double m_radius;
        protected double m_opacity;

        #endregion

        public SceneModelMesh(SceneModelConfig<Scene3DVolumetric> config, GeometricModel<VelnoLin.Tools.CppCliLib.ITriangleMeshCli> model, BitmapSource texture)
            : base(config)
        {
            // If the body throws, whatever the base constructor set up from config is released
            // before the exception is passed on. A null model fails here at model.Material.
            try
            {
                m_Texture = texture;

                //Assign Model-coordinate-system to member var.
                m_Model = model;

                // Falls back to a default RenderMaterial, so CurrentRenderMaterial is non-null
                // once construction succeeds.
                if (model.Material != null)
                {
                    CurrentRenderMaterial = model.Material;
                }
                else
                {
                    CurrentRenderMaterial = new RenderMaterial();
                }
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        public SceneModelMesh(SceneModelConfig<Scene3DVolumetric> config, GeometricModel<VelnoLin.Tools.CppCliLib.ITriangleMeshCli> model)
            : base(config)
        {
            try
            {
                m_Texture = null;

                //Assign Model-coordinate-system to member var.
                m_Model = model;

                if (model.Material != null)
                {
                    CurrentRenderMaterial = model.Material;
                }
                else
                {
                    CurrentRenderMaterial = new RenderMaterial();
                }
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Mesh-local to scene transform, taken directly from the model's final matrix.
        /// </summary>
        public virtual Matrix3D Transform
        {
            get { return m_Model.CurrentTransform.GetFinalMatrix(); }
        }

        public virtual VelnoLin.Tools.CppCliLib.ITriangleMeshCli Mesh
        {
            get { return m_Model.Data; }
        }

        public virtual Evvovik.Quatato.Domain.RenderMaterial CurrentRenderMaterial { get; set; }

        public RenderModes3D.Cull DisableTextureing { get; private set; }

        /// <summary>
        /// Only the three offset components of the transform's Matrix are replaced, so rotation and
        /// scale stay as they are. Matrix3D is a value type, which is why the edited copy has to be
        /// assigned back.
        /// </summary>
        public virtual void MoveTo(Point3D targetPoint)
        {
            Matrix3D loc_TransformationMatrix = m_Model.CurrentTransform.Matrix;
            loc_TransformationMatrix.OffsetX = targetPoint.X;
            loc_TransformationMatrix.OffsetY = targetPoint.Y;
            loc_TransformationMatrix.OffsetZ = targetPoint.Z;
            m_Model.CurrentTransform.Matrix = loc_TransformationMatrix;
        }

        /// <summary>
        /// Mapping the local origin through the final matrix yields that matrix's translation. For
        /// example, offsets (5, 0, 2) give the point (5, 0, 2).
        /// </summary>
        public virtual Point3D ReferencePoint
        {
            get
            {
                Matrix3D loc_FinalMatrix = m_Model.CurrentTransform.GetFinalMatrix();
                Point3D loc_FinalPoint = new Point3D(0, 0, 0);
                return loc_FinalMatrix.Transform(loc_FinalPoint);
            }
        }

        /// <summary>
        /// Casts the canvas pixel's scene ray into mesh-local space, so both tests can use the
        /// untransformed extents and triangles.
        /// </summary>
        public virtual bool HitTest(Point point, double tolerance)
        {
            VelnoLin.Tools.CppCliLib.Ray loc_GlobalRay = Scene.GetRayFromCanvasPixel(point);
            Matrix3D loc_inverseFinalMatrix = m_Model.CurrentTransform.GetFinalMatrix();
            // Matrix3D.Invert throws InvalidOperationException when the matrix has no inverse, for
            // example with a zero scale.
            loc_inverseFinalMatrix.Invert();  // transforms the rays to the local mesh coordinate system

            // We need to use the local, untransformed ray here
            VelnoLin.Tools.CppCliLib.Ray loc_LocalRay = VelnoLin.Tools.CppCliLib.Ray.Transform(loc_GlobalRay, loc_inverseFinalMatrix);

            // extends test 
            VelnoLin.Tools.CppCliLib.ITriangleMeshCli loc_transform = m_Model.Data;
            System.Windows.Media.Media3D.Point3D min = loc_transform.ExtendsMin;
            System.Windows.Media.Media3D.Point3D max = loc_transform.ExtendsMax;

            // A positive result from the cheap bounding-box test is required before the
            // per-triangle intersection runs.
            if (VelnoLin.Tools.CppCliLib.Intersectiond.RayAABox(loc_LocalRay, min, max, (IList<double>)null) > 0)
            {
                // Any result other than -1 from the triangle intersection counts as a hit.
                return (loc_transform.IntersectionByRay(loc_LocalRay) != -1);
            }

            return false;
        }

        /// <summary>
        /// Relies on OnActivate having put a RendererMesh at m_Renderers[0]. The converted point is
        /// kept for later Radius changes.
        /// </summary>
        public virtual void DoXray(Point point)
        {
            RendererMesh rdr = m_Renderers[0] as RendererMesh;
            Point cp2 = Scene.CanvasPixelToFramebuffer(point);

            m_currentPoint = cp2;
            rdr.DoXRay(point, (float)m_radius);
        }

        /// <summary>
        /// Changing the radius immediately repeats the x-ray at the stored point, so the renderer
        /// picks up the new size.
        /// </summary>
        public virtual double Radius
        {
            get { return m_radius; }
            set
            {
                m_radius = value;
                DoXray(m_currentPoint);
            }
        }

        public virtual double Opacity
        {
            get { return m_opacity; }
            set
            {
                m_opacity = value;
            }
        }

        protected override void OnActivate()
        {
            // Freezing the shared resource provides a performance gain by alleviating locks in the UI thread that need to check changes.
            if (m_Texture != null)
            {
                m_Texture.Freeze();
            }

            var renderer = new RendererMesh(RendererPriority, Scene, this, m_Texture);
            AddRenderer(renderer);

            // The x-ray interactor is only attached when interaction is enabled. The renderer is
            // created either way.
            if (EnableInteracting == true)
            {
                var interactor = new InteractorXray(InteractorPriority, Scene, this);
                AddInteractor(interactor);
            }
        }

        /// <summary>
        /// Runs once per rendering pass and copies the flag onto the renderer created in
        /// OnActivate.
        /// </summary>
        protected override void OnBeginRendering(object sender, EventArgs e)
        {
            (m_Renderers[0] as RendererMesh).DisableTextureing = DisableTextureing;
        }
    }

    /// <summary>
    /// A generic scene model for rendering and interacting. 
    /// Applicable e.g. for isosurfaces, or for shapes like boxes or spheres.
    /// </summary>

    public class SceneModelCadCamMesh : SceneModel<Scene3DVolumetric>, ISceneModelCadCamMesh<VelnoLin.Tools.CppCliLib.ITriangleMeshCli>, IXrayable
    {
        private static ILog s_Logger = LogManager.GetLogger(typeof(SceneModelCadCamMesh));

        #region private members...
        /// <summary>
        /// Passed to the renderer in OnActivate.
        /// </summary>
        private int m_MeshID;
        private GeometricModel<VelnoLin.Tools.CppCliLib.ITriangleMeshCli> m_Model;
        private BitmapSource m_Texture;

        private Point m_currentPoint;
        private double m_radius;
        private double m_opacity;
        private bool m_isVisible;
        private bool m_SwapNormals;
        private bool m_SwapVertexordering;
        private bool m_UseTexture;
        /// <summary>
        /// Defaults to (0, 1, 0) and is otherwise only changed through Color.
        /// </summary>
        private Vector3D m_MeshColor;
        /// <summary>
        /// Rotation baseline restored by ResetRotation.
        /// </summary>
        private Matrix3D m_initialRotation;
        /// <summary>
        /// Rotation committed so far. It starts from the initial rotation, and each
        /// PreserveCurrentRotationMatrix call appends the in-progress rotation to it.
        /// </summary>
        private Matrix3D m_finalRotationMatrix;
        /// <summary>
        /// In-progress rotation. It is replaced, not accumulated, by ApplyRotationAround and goes
        /// back to identity once preserved.
        /// </summary>
        private Matrix3D m_CurrentRotationMatrix;
        /// <summary>
        /// Stays null until SetCadCamRenderingController. OnActivate calls AddMeshRenderer on it.
        /// </summary>
        private ICadCamRenderingController m_CadCamRenderingController;
        /// <summary>
        /// The renderer is registered with the controller rather than through AddRenderer, so a
        /// direct reference is kept for DoXray.
        /// </summary>
        private RendererCadCamMesh m_MeshRenderer;
        #endregion

        /// <summary>
        /// A default-constructed Matrix3D is the identity, so a new mesh starts with no extra
        /// rotation.
        /// </summary>
        public SceneModelCadCamMesh(SceneModelConfig<Scene3DVolumetric> config, GeometricModel<VelnoLin.Tools.CppCliLib.ITriangleMeshCli> model, BitmapSource texture, int identifier)
            : base(config)
        {
            try
            {
                m_MeshID = identifier;

                m_Texture = texture;

                //Assign Model-coordinate-system to member var.
                m_Model = model;

                m_isVisible = true;

                m_SwapNormals = false;
                m_SwapVertexordering = false;
                m_UseTexture = true;

                m_MeshColor = new Vector3D(0.0, 1.0, 0.0);
                m_initialRotation = new Matrix3D();
                m_CurrentRotationMatrix = new Matrix3D();
                m_finalRotationMatrix = new Matrix3D();
                if (model.Material != null)
                {
                    this.CurrentRenderMaterial = model.Material;
                }
                else
                {
                    this.CurrentRenderMaterial = new RenderMaterial();
                }
                m_CadCamRenderingController = null;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        public SceneModelCadCamMesh(SceneModelConfig<Scene3DVolumetric> config, GeometricModel<VelnoLin.Tools.CppCliLib.ITriangleMeshCli> model, int identifier)
            : base(config)
        {
            try
            {
                m_MeshID = identifier;
                m_Texture = null;

                //Assign Model-coordinate-system to member var.
                m_Model = model;

                m_isVisible = true;

                m_SwapNormals = false;
                m_SwapVertexordering = false;
                m_UseTexture = true;

                m_MeshColor = new Vector3D(0.0, 1.0, 0.0);
                m_initialRotation = new Matrix3D();
                m_CurrentRotationMatrix = new Matrix3D();
                m_finalRotationMatrix = new Matrix3D();

                if (model.Material != null)
                {
                    this.CurrentRenderMaterial = model.Material;
                }
                else
                {
                    this.CurrentRenderMaterial = new RenderMaterial();
                }
                m_CadCamRenderingController = null;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// WPF's Append multiplies on the right, and points are row vectors. A point therefore goes
        /// through the model's final matrix first, then the committed rotation, then the
        /// in-progress rotation. This means the rotations act about the scene origin after the
        /// model is placed.
        /// </summary>
        public virtual Matrix3D Transform
        {
            get
            {
                Matrix3D transform = m_Model.CurrentTransform.GetFinalMatrix();
                transform.Append(m_finalRotationMatrix);
                transform.Append(m_CurrentRotationMatrix);
                return transform;
            }
        }

        public virtual VelnoLin.Tools.CppCliLib.ITriangleMeshCli Mesh
        {
            get { return m_Model.Data; }
        }

        public virtual Evvovik.Quatato.Domain.RenderMaterial CurrentRenderMaterial { get; set; }

        public RenderModes3D.Cull DisableTextureing { get; private set; }

        /// <summary>
        /// Edits only the model transform's offsets. The rotation matrices, which Transform appends
        /// afterwards, are untouched.
        /// </summary>
        public virtual void MoveTo(Point3D targetPoint)
        {
            Matrix3D transform = m_Model.CurrentTransform.Matrix;
            transform.OffsetX = targetPoint.X;
            transform.OffsetY = targetPoint.Y;
            transform.OffsetZ = targetPoint.Z;
            m_Model.CurrentTransform.Matrix = transform;
        }

        /// <summary>
        /// Uses the model transform alone, without the two rotation matrices that Transform
        /// appends.
        /// </summary>
        public virtual Point3D ReferencePoint
        {
            get
            {
                Matrix3D transform = m_Model.CurrentTransform.GetFinalMatrix();
                Point3D finalPoint = new Point3D(0, 0, 0);
                return transform.Transform(finalPoint);
            }
        }

        /// <summary>
        /// Hit testing uses the full Transform, including the rotation matrices, so a rotated
        /// mesh is picked where it is drawn.
        /// </summary>
        public virtual bool HitTest(Point point, double tolerance)
        {
            VelnoLin.Tools.CppCliLib.Ray loc_GlobalRay = Scene.GetRayFromCanvasPixel(point);
            // Inverting the full composite, rotations included, takes the scene ray into the
            // mesh's own coordinates.
            Matrix3D loc_inverseFinalMatrix = Transform;
            loc_inverseFinalMatrix.Invert();  // transforms the rays to the local mesh coordinate system

            // We need to use the local, untransformed ray here
            VelnoLin.Tools.CppCliLib.Ray loc_LocalRay = VelnoLin.Tools.CppCliLib.Ray.Transform(loc_GlobalRay, loc_inverseFinalMatrix);

            // extends test 
            VelnoLin.Tools.CppCliLib.ITriangleMeshCli loc_transform = m_Model.Data;
            System.Windows.Media.Media3D.Point3D min = loc_transform.ExtendsMin;
            System.Windows.Media.Media3D.Point3D max = loc_transform.ExtendsMax;

            if (VelnoLin.Tools.CppCliLib.Intersectiond.RayAABox(loc_LocalRay, min, max, (IList<double>)null) > 0)
            {
                return (loc_transform.IntersectionByRay(loc_LocalRay) != -1);
            }

            return false;
        }

        /// <summary>
        /// m_MeshRenderer is assigned only in OnActivate.
        /// </summary>
        public virtual void DoXray(Point point)
        {
            RendererCadCamMesh rdr = m_MeshRenderer;
            Point cp2 = Scene.CanvasPixelToFramebuffer(point);

            m_currentPoint = cp2;
            rdr.DoXRay(point, (float)m_radius);
        }

        public virtual double Radius
        {
            get { return m_radius; }
            set
            {
                m_radius = value;
                DoXray(m_currentPoint);
            }
        }

        /// <summary>
        /// Midpoint of the mesh's local extents. The transform is not applied. For example, min (0,
        /// 0, 0) and max (2, 4, 6) give (1, 2, 3).
        /// </summary>
        public Point3D Center
        {
            get
            {
                Vector3D half = 0.5 * (m_Model.Data.ExtendsMax - m_Model.Data.ExtendsMin);
                Vector3D toMid = half;
                return m_Model.Data.ExtendsMin + toMid;
            }
        }

        public virtual double Opacity
        {
            get { return m_opacity; }
            set
            {
                m_opacity = value;
            }
        }

        /// <summary>
        /// This setter and the four below only store the value. Nothing here triggers a redraw.
        /// </summary>
        public virtual bool Visible
        {
            get { return m_isVisible; }
            set
            {
                m_isVisible = value;
            }
        }

        public virtual bool SwapVertexOrdering
        {
            get { return m_SwapVertexordering; }
            set
            {
                m_SwapVertexordering = value;
            }
        }

        public virtual bool SwapNormals
        {
            get { return m_SwapNormals; }
            set
            {
                m_SwapNormals = value;
            }
        }

        public virtual bool UseTexture
        {
            get { return m_UseTexture; }
            set
            {
                m_UseTexture = value;
            }
        }

        public virtual Vector3D Color
        {
            get { return m_MeshColor; }
            set
            {
                m_MeshColor = value;
            }
        }

        #region ISceneModelCadCamMesh<ITriangleMeshCli> Members

        /// <summary>
        /// Also overwrites the committed rotation, so any rotation preserved earlier is discarded.
        /// </summary>
        public virtual void SetInitialRotation(Matrix3D initialRotation)
        {
            m_initialRotation = initialRotation;
            m_finalRotationMatrix = initialRotation;
        }

        /// <summary>
        /// WPF's Quaternion constructor takes degrees and throws for a zero-length axis. Since the
        /// matrix is replaced, calls with 30 and then 45 leave a 45-degree in-progress rotation,
        /// not 75.
        /// </summary>
        public virtual void ApplyRotationAround(Vector3D rotationAxis, double angle)
        {
            Quaternion quaternion = new Quaternion(rotationAxis, angle);
            Matrix3D temp = new Matrix3D();
            temp.Rotate(quaternion);
            m_CurrentRotationMatrix = temp;
        }

        public virtual void PreserveCurrentRotationMatrix(IRotatable sender)
        {
            m_finalRotationMatrix.Append(m_CurrentRotationMatrix);
            m_CurrentRotationMatrix = new Matrix3D();
        }

        public virtual void SetCadCamRenderingController(ICadCamRenderingController renderingController)
        {
            m_CadCamRenderingController = renderingController;
        }

        /// <summary>
        /// Drops both committed and in-progress rotation, returning to the matrix last given to
        /// SetInitialRotation.
        /// </summary>
        public virtual void ResetRotation()
        {
            m_finalRotationMatrix = m_initialRotation;
            m_CurrentRotationMatrix = new Matrix3D();
        }
        #endregion

        protected override void OnActivate()
        {
            // Freezing the shared resource provides a performance gain by alleviating locks in the UI thread that need to check changes.
            if (m_Texture != null)
            {
                m_Texture.Freeze();
            }

            // The renderer is registered with the controller and kept in m_MeshRenderer.
            var renderer = new RendererCadCamMesh(RendererPriority, Scene, this, m_Texture, m_MeshID);
            m_MeshRenderer = renderer;
            m_CadCamRenderingController.AddMeshRenderer(renderer);

            if (EnableInteracting == true)
            {
                var interactor = new InteractorXray(InteractorPriority, Scene, this);
                AddInteractor(interactor);
            }
        }

        /// <summary>
        /// Both checks guard this pass, because this class's renderer goes to the controller rather
        /// than into m_Renderers.
        /// </summary>
        protected override void OnBeginRendering(object sender, EventArgs e)
        {
            if (m_Renderers.Count > 0)
            {
                RendererCadCamMesh renderer = m_Renderers[0] as RendererCadCamMesh;
                if (renderer != null)
                {
                    renderer.DisableTextureing = DisableTextureing;
                }
            }
        }
    }
}
