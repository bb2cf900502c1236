/*
 * Groups several rotatable meshes into one case that rotates as a unit. OnActivate creates a
 * CadCamRenderingController, registers it as a renderer and keeps it. AddRotatableMesh then gives
 * each mesh the initial rotation and that controller, so a mesh added before activation receives a
 * null controller. ApplyRotationAround puts a rotation into currentTransformation and forwards it
 * to every mesh. PreserveCurrentRotationMatrix folds that rotation into finalTransformation,
 * resets it, and reports the initial rotation plus the accumulated rotation through the callback
 * given to the constructor. ResetRotation returns everything to the initial rotation, and the
 * rotation control exists only after ActivateRotationControl has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using VelnoLin.Tools.CppCliLib;

using Evvovik.Quatato.Domain.Common;
using Evvovik.Quatato.Visualization.CommonCs;

using System.Security.Permissions;
using System.Windows.Media.Media3D;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;

namespace Evvovik.Quatato.Visualization
{
	public class SceneModelMeshesCase : SceneModel<Scene3DVolumetric>, ISceneModelRotatable
    {
        private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(SceneModelMeshesCase));

        public SceneModelMeshesCase(SceneModelConfig<Scene3DVolumetric> config, Action<Matrix3D> applyRotationToCadCamCaseAction)
            : base(config)
        {
            try 
            {
                config0 = config;

                meshCounter = 0;
                meshesList = new List<ISceneModelRotatable>();
                initialRotation = new Matrix3D();

                currentTransformation = new Matrix3D();
                finalTransformation = new Matrix3D();

                this.applyRotationToCadCamCaseAction = applyRotationToCadCamCaseAction;


                MFRenderingController = null;
            }
            catch 
            {
                // On failure the base part is disposed before the exception propagates.
                base.Dispose(true);
                throw;
            }
        }
        #region "Destructor"

        /// <summary>
        /// Only the disposing path clears references. This class holds no native resources of its
        /// own, so the finalizer path goes straight to the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private void ReleaseResources()
        {
            MFRenderingController = null;

            if (config0 != null) config0 = null;
            if (norientationControl != null) norientationControl = null;
            if (meshesList != null)
            {
                // meshCounter counts AddRotatableMesh calls, the only place entries are added, so
                // it matches meshesList.Count.
                for (int i = 0; i < meshCounter; i += 1)
                {
                    meshesList[i] = null;
                }
                meshesList = null;
            }
            this.applyRotationToCadCamCaseAction = null;
        }

        #endregion "Destructor"

        #region "Miembro de ISceneModelRotatable"

        /// <summary>
        /// The Quaternion constructor takes the angle in degrees. Each call replaces
        /// currentTransformation instead of composing with it, so only the last rotation since the
        /// previous PreserveCurrentRotationMatrix counts: rotating by 30 and then by 50 degrees
        /// about the same axis leaves a 50-degree current rotation. Every mesh receives the same
        /// axis and angle.
        /// </summary>
        public virtual void ApplyRotationAround(Vector3D rotationAxis, double angle)
        {
            Quaternion quat = new Quaternion(rotationAxis, angle);
            this.currentTransformation = new Matrix3D();
            this.currentTransformation.Rotate(quat);

            for (int i = 0; i < this.meshCounter; i += 1)
            {
                this.meshesList[i].ApplyRotationAround(rotationAxis, angle);
            }
        }
        public virtual void PreserveCurrentRotationMatrix(IRotatable sender)
        {
            // Example: apply 30 degrees about Z and preserve, then apply 60 degrees about Z and
            // preserve. finalTransformation ends as a 90-degree rotation about Z, while
            // currentTransformation is back to identity.
            this.finalTransformation.Append(this.currentTransformation);
            s_Logger.Debug("SceneMeshesCase: PreserveCurrentRotationMatrix, finalTransform: " + this.finalTransformation.IsIdentity);

            //Volver las actuales transformaciones como identidad. Todas las transformaciones se preservaron en el acumulado.
            this.currentTransformation = new Matrix3D();
            for (int i = 0; i < this.meshCounter; i += 1)
            {
                this.meshesList[i].PreserveCurrentRotationMatrix(sender);
            }

            // Unboxing initialRotation yields a copy, so appending to caseTransform never changes
            // the stored initial rotation. Append places finalTransformation after the initial
            // rotation.
            Matrix3D caseTransform = (Matrix3D)initialRotation;
            s_Logger.Debug("SceneMeshesCase: initial transform: " + caseTransform.IsIdentity);
            caseTransform.Append(finalTransformation);
            s_Logger.Debug("SceneMeshesCase: caseTransform, including initial transform: " + caseTransform.IsIdentity);
            this.applyRotationToCadCamCaseAction.Invoke(caseTransform);
        }

        #endregion "Miembro de ISceneModelRotatable"

        #region "Miembro de SceneModelMeshesCase"
        /// <summary>
        /// Requires OnActivate to have run, since MFRenderingController is used without a null
        /// check. The camera is set up from the framebuffer width and height and the scene zoom
        /// factor, and then mesh 1 is selected.
        /// </summary>
        public void ActivateRotationControl()
        {
            Point3D pto_rotacion = new Point3D(0, 0, 0);

            SceneModel3DRotationControl rc = new SceneModel3DRotationControl(this.config0, 0.4, this);
            norientationControl = rc;
            norientationControl.SetCadCamRenderingController(MFRenderingController);
            norientationControl.Activate();
            Dimension dimension = this.Scene.RenderDevice.FramebufferDimension;

            Dimension framebufferDimension = this.Scene.RenderDevice.FramebufferDimension;
            this.MFRenderingController.SetupForOrthographicCamera((float)(framebufferDimension.X), (float)(dimension.Y), (float)(this.Scene.ZoomFactor));
            this.MFRenderingController.ActivateRotationControl();
            this.MFRenderingController.SetSelectedMeshID(1);
        }
        /// <summary>
        /// Every mesh starts from the case's initial rotation and shares the case's controller,
        /// which is null if the model is not yet active.
        /// </summary>
        public void AddRotatableMesh(ISceneModelRotatable newRotatableMesh)
        {
            Matrix3D initialTransform = (Matrix3D)initialRotation;
            var isIdentidad = initialTransform.IsIdentity;
            var det = initialTransform.Determinant;
            s_Logger.Debug("AddRotatableMesh: initialTransform Isidentity? = " + isIdentidad + ", Determinante = " + det);

            newRotatableMesh.SetInitialRotation(initialTransform);
            newRotatableMesh.SetCadCamRenderingController(MFRenderingController);
            this.meshesList.Add(newRotatableMesh);
            this.meshCounter = this.meshCounter + 1;
        }
        /// <summary>
        /// Does nothing; this case's controller comes from OnActivate, not from a caller.
        /// </summary>
        public virtual void SetCadCamRenderingController(ICadCamRenderingController renderingController)
        {
        }
        /// <summary>
        /// Silently ignored until ActivateRotationControl has created the rotation control.
        /// </summary>
        public void RotateAllBy(int rotationAxisIndex, double rotationAngle)
        {
            SceneModel3DRotationControl rC = norientationControl;
            if (rC != null)
            {
                rC.RotateAllBy(rotationAxisIndex, rotationAngle);
            }
        }
        public void SetSelectedMeshID(int meshID)
        {
            this.MFRenderingController.SetSelectedMeshID(meshID);
        }

        #endregion "Miembro de SceneModelMeshesCase"

        #region "Miembro de SceneModelHasOrientation"

        /// <summary>
        /// Resets each mesh, then the rotation control, which must already exist, so
        /// ActivateRotationControl must have run. It then clears the accumulated rotation and sends
        /// only the initial rotation to the callback. currentTransformation is left as it is.
        /// </summary>
        public virtual void ResetRotation()
        {
            s_Logger.Debug("ResetRotation Called");
            
            //Reseteamos las mallas
            if (this.meshesList.Count > 0)
            {
                for (int i = 0; i < this.meshesList.Count; i = i + 1)
                {
                    s_Logger.Debug("Reset Mesh");
                    this.meshesList[i].ResetRotation();
                }
            }

            //Reseteamos el orientation control
            s_Logger.Debug("Reset Rotation Control");
            this.norientationControl.ResetRotation();

            //Reseteamos el 'finalTransform'
            s_Logger.Debug("Reset final transform");
            this.finalTransformation = new Matrix3D();

            s_Logger.Debug("Reset meshes case transform");

            Matrix3D caseTransform = (Matrix3D)initialRotation;
            this.applyRotationToCadCamCaseAction.Invoke(caseTransform);
        }

        public void ResetRotationControl()
        {
            s_Logger.Debug("Reset Rotation Control");
            norientationControl.ResetRotation();
        }

        #endregion "Miembro de SceneModelHasOrientation"

        #region "Miembro de SceneModelBase"

        /// <summary>
        /// The new controller is both registered as a renderer of this model and kept for the
        /// meshes and the rotation control.
        /// </summary>
        protected override void OnActivate()
        {
            CadCamRenderingController theRenderer = new CadCamRenderingController(this.RendererPriority, this.Scene);
            this.AddRenderer(theRenderer);
            MFRenderingController = theRenderer;
            return;
        }
        /// <summary>
        /// Deactivation only matters when a rotation control was created.
        /// </summary>
        protected override void OnDeactivate()
        {
            SceneModel3DRotationControl r = this.norientationControl;
            if (r != null)
            {
                r.Deactivate();
            }
        }

        #endregion "Miembro de SceneModelBase"

        #region "Miembros privados"

        private SceneModelConfig<Scene3DVolumetric> config0;
	
		
	
		
	
		private SceneModel3DRotationControl norientationControl;
		private int meshCounter;
		private List<ISceneModelRotatable> meshesList;
		/// <summary>
		/// Holds a boxed Matrix3D that is set once in the constructor; every read unboxes a copy.
		/// </summary>
		private ValueType initialRotation;

		#endregion "Miembros privados"

		#region "Miembros privados internos"

		/// <summary>
		/// Rotation applied since the last preserve; it is reset to identity after each preserve.
		/// </summary>
		private Matrix3D currentTransformation;
		/// <summary>
		/// All preserved rotations composed in order; ResetRotation clears it.
		/// </summary>
		private Matrix3D finalTransformation;
		private ICadCamRenderingController MFRenderingController;

		#endregion "Miembros privados internos"

		private Action<Matrix3D> applyRotationToCadCamCaseAction;
    }
}
