/*
 * Draws a rotation handle on the Direct3D 9 device with the CadCamShaders.fxo effect: it holds
 * torus and sphere mesh pointers and two ArrowObject glyphs. The constructor stores center, axis,
 * radii and scene model, then calls Create. Create hooks device-reset events, loads the effect and
 * builds both arrows, deriving their sizes and hit-test bounding boxes from the inner torus
 * radius. The Get...BB methods hand those boxes out for hit testing, and the Highlight methods
 * forward to the arrows. Disposal unhooks the events and disposes arrows and effect, and fnz is
 * called on both Dispose paths.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Utilities.Helpers;
using Evvovik.Quatato.Utilities.HRTimer;
using Evvovik.Quatato.Utilities.FloatComparisonOperators;
using Evvovik.Quatato.Visualization.DX;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Evvovik.Quatato.Visualization
{
    public partial class RendererRotationCircle : GeometryRenderer<Scene3DVolumetric>, IRotationCircleRenderer
    {
        private static log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RendererRotationCircle));
        /// <summary>
        /// Starts true in the constructor; ActivateOrthographicCameraProjection is the only writer
        /// shown.
        /// </summary>
        bool m_UseOrthographicProjection;
        private unsafe IDirect3DDevice9* m_pDevice;
        private Effect m_Effect;
        private unsafe CadCamTechnique* m_pCurrentTechnique;
        private SceneModelRotationCircle m_SceneModel;
        private WeakEventHandler m_OnBeforeDeviceResetHandler;
        private WeakEventHandler m_OnAfterDeviceResetHandler;
        /// <summary>
        /// Center, axis and both radii are fixed at construction; only m_TorusInnerRadius feeds the
        /// arrow sizes in CreateRotationArrows.
        /// </summary>
        private Point3D m_CenterPoint;
        private Vector3D m_RotationAxisVector;
        private Double m_TorusOuterRadius;
        private Double m_TorusInnerRadius;
        private unsafe ID3DXMesh* _torusMesh;
        private unsafe ID3DXMesh* _highlightedTorusMesh;
        private unsafe ID3DXMesh* _firstSphereMesh;
        private unsafe ID3DXMesh* _secondSphereMesh;
        private ArrowObject _leftRotationArrow;
        private ArrowObject _rightRotationArrow;
        /// <summary>
        /// Hit-test boxes are computed once in CreateRotationArrows from the arrow dimensions and
        /// the ±0.08 x offsets; nothing here recomputes them when the arrows' transform changes.
        /// </summary>
        private Point3D m_ArrowsBBMinimum;
        private Point3D m_ArrowsBBMaximum;
        private Point3D _leftArrowBBMinimum;
        private Point3D _leftArrowBBMaximum;
        private Point3D _rightArrowBBMinimum;
        private Point3D _rightArrowBBMaximum;
        /// <summary>
        /// True only while RenderToGeometryBuffer is inside its Render call, so code running under
        /// Render can see which pass it belongs to.
        /// </summary>
        private bool m_RenderToGeometryBufferFlag;

        #region Constructor

        public unsafe RendererRotationCircle(PriorityInfo priority, Scene3DVolumetric scene, Point3D centerPoint, Vector3D rotationAxisVector, Double torusOuterRadius, Double torusInnerRadius, SceneModelRotationCircle sceneModel) : base(priority, scene)
        {
            m_UseOrthographicProjection = true;
            m_CenterPoint = centerPoint;
            m_RotationAxisVector = rotationAxisVector;
            m_TorusOuterRadius = torusOuterRadius;
            m_TorusInnerRadius = torusInnerRadius;
            m_SceneModel = sceneModel;
            // Create and CreateRotationArrows read the radius, the scene model and the other
            // fields assigned above, so Create must stay the last statement.
            m_pCurrentTechnique = null;
            _torusMesh = null;
            _highlightedTorusMesh = null;
            _firstSphereMesh = null;
            _secondSphereMesh = null;
            _leftRotationArrow = null;
            _rightRotationArrow = null;
            m_RenderToGeometryBufferFlag = false;
            Create();
        }

        #endregion

        #region Hit Test

        /// <summary>
        /// The getters return the stored boxes unchanged. For example, with an inner radius of 0.01
        /// the combined box spans x -0.32..0.32 and y, z -0.12..0.12.
        /// </summary>
        public virtual Point3D GetArrowsBBMinimum()
        {
            return m_ArrowsBBMinimum;
        }

        public virtual Point3D GetArrowsBBMaximum()
        {
            return m_ArrowsBBMaximum;
        }

        public virtual Point3D GetLeftArrowBBMinimum()
        {
            return _leftArrowBBMinimum;
        }

        public virtual Point3D GetLeftArrowBBMaximum()
        {
            return _leftArrowBBMaximum;
        }

        public virtual Point3D GetRightArrowBBMinimum()
        {
            return _rightArrowBBMinimum;
        }

        public virtual Point3D GetRightArrowBBMaximum()
        {
            return _rightArrowBBMaximum;
        }

        /// <summary>
        /// These calls dereference the arrow objects and the scene model, which DestroyManaged sets
        /// to null, so they work only between construction and disposal.
        /// </summary>
        public virtual Vector3D GetRightArrowPointingDirection()
        {
            return _rightRotationArrow.GetCurrentPointingDirection();
        }

        public virtual Matrix3D GetCurrentArrowsTransformation()
        {
            return _leftRotationArrow.GetCurrentArrowsTransformation(m_SceneModel._initialTransform);
        }
        #endregion

        #region Manipulation methods
        public virtual void HighlightArrows([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool highlight)
        {
            _leftRotationArrow.Highlight(highlight);
            _rightRotationArrow.Highlight(highlight);
        }

        public virtual void HighlightLeftArrow([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool highlight)
        {
            _leftRotationArrow.Highlight(highlight);
        }

        public virtual void HighlightRightArrow([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool highlight)
        {
            _rightRotationArrow.Highlight(highlight);
        }
        #endregion

        #region GeometryRenderer Members

        /// <summary>
        /// Render to geometry render stage
        /// </summary>
        public override void RenderToGeometryBuffer()
        {
            // The flag is raised only around this Render call and cleared right after it, so
            // ordinary Render calls see false.
            m_RenderToGeometryBufferFlag = true;

            Render();

            m_RenderToGeometryBufferFlag = false;
        }

        /// <summary>
        /// Render the surface and id to texture
        /// </summary>
        public override void RenderIDToTexture()
        {
            return;
        }

        /// <summary>
        /// Get this gemoetry object's unique ID in the geometry buffer
        /// </summary>
        /// <returns></returns>
        public override Int32 GetID()
        {
            // Returns -1 on every call, and RenderIDToTexture returns without drawing, so this
            // renderer never writes an ID of its own.
            return -1;
        }
        #endregion

        #region RendererBase MustHaves
        public virtual unsafe Matrix3D GetProjectionMatrix()
        {
            // GC.KeepAlive keeps this object reachable until doa returns, so it cannot be
            // collected or finalized while the native technique pointer it owns is still in use.
            Matrix3D result = Module1.doa(m_pCurrentTechnique);
            GC.KeepAlive(this);
            return result;
        }

        public override void ActivateOrthographicCameraProjection([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool activate)
        {
            s_Logger.Debug("RendererRotationCircle: activate orthogonal projection");
            m_UseOrthographicProjection = activate;
        }
        #endregion

        #region Throw Vista3d .h into .cpp Handling
        /// <summary>
        /// Registers the reset handlers and requires a RenderEngineDX, because the device pointer
        /// comes from it. It then loads CadCamShaders.fxo and makes the technique from euu current.
        /// The arrows are built only after that, because they need m_pDevice set.
        /// </summary>
        protected virtual unsafe void Create()
        {
            m_OnBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
            m_OnAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);
            RenderEngineDX.OnBeforeDeviceReset += (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset += (EventHandler)m_OnAfterDeviceResetHandler;
            if (!(this.MyScene.RenderDevice.Engine is RenderEngineDX))
            {
                throw new Exception("RendererRotationCircle requires a RenderEngineDX");
            }
            IDirect3DDevice9* pDevice = (IDirect3DDevice9*)RenderEngineDX.D3DDevice;
            m_pDevice = pDevice;
            CadCamTechnique* pCurrentTechnique = null;
            m_pCurrentTechnique = null;
            Effect m_Effect = new Effect(pDevice, "CadCamShaders.fxo");
            this.m_Effect = m_Effect;
            CadCamTechnique* pTechnique = m_Effect.euu();
            pCurrentTechnique = pTechnique;
            m_pCurrentTechnique = pTechnique;
            this.m_Effect.CurrentTechnique = (TechniqueBase*)pCurrentTechnique;
            CreateRotationArrows();
        }

        protected unsafe void CreateRotationArrows()
        {
            // All arrow sizes scale with the inner torus radius r: edge 6r, body 3r, head 12r, and
            // depth equal to the head width. For r = 0.01 that gives 0.06, 0.03, 0.12 and 0.12.
            double rotationArrowsEdgeLength = m_TorusInnerRadius * 6;
            double bodyWidth = m_TorusInnerRadius * 3;
            double headWidth = m_TorusInnerRadius * 12;
            double depth = headWidth;

            // create right arrow glyph
            Vector3D color = m_SceneModel.TorusColor;
            // Lightens the torus color by moving it 20% of the way to white. For (0.5, 0, 0),
            // white minus color is (0.5, 1, 1), a fifth of that is (0.1, 0.2, 0.2), and the arrow
            // color becomes (0.6, 0.2, 0.2).
            Vector3D whiteVar = 1.0f * new Vector3D(1, 1, 1) / 1 - color;
            Vector3D tmp = 0.2 * whiteVar;
            color = color + tmp;
            // A default WPF Matrix3D is the identity, so the +0.08 x translation applies first and
            // the scene model's initial transform after it.
            Matrix3D transform = default(Matrix3D);
            Vector3D rightOffset = 0.08 * new Vector3D(1, 0, 0);
            transform.Translate(rightOffset);
            transform.Append(m_SceneModel._initialTransform);
            // The arrow is stored in its field before InitializeMesh, so disposal can still reach
            // it if mesh creation throws.
            ArrowObject tempRightArrow = new ArrowObject(rotationArrowsEdgeLength, depth, bodyWidth, headWidth, transform, m_SceneModel._initialPointerDirection, color);
            _rightRotationArrow = tempRightArrow;
            tempRightArrow.InitializeMesh(m_pDevice);
            // create left arrow
            Matrix3D leftTransform = default(Matrix3D);
            Vector3D rotationAxis = new Vector3D(0, 1, 0);
            // WPF quaternions take the angle in degrees, so this is a half turn about y. It
            // mirrors the arrow in x before the arrow is moved -0.08 in x and given the initial
            // transform.
            Quaternion quaternion = new Quaternion(rotationAxis, 180);
            leftTransform.Rotate(quaternion);
            Vector3D leftOffset = -0.08 * new Vector3D(1.0f, 0, 0);
            leftTransform.Translate(leftOffset);
            leftTransform.Append(m_SceneModel._initialTransform);
            ArrowObject tempLeftArrow = new ArrowObject(rotationArrowsEdgeLength, depth, bodyWidth, headWidth, leftTransform, m_SceneModel._initialPointerDirection, color);
            _leftRotationArrow = tempLeftArrow;
            tempLeftArrow.InitializeMesh(m_pDevice);
            // calculate bounding box

            double offsetX = -0.08 - headWidth;
            double arrowEdgeDown = -rotationArrowsEdgeLength * 2;
            double arrowEdgeUp = +rotationArrowsEdgeLength * 2;
            double arrowEdgeBack = -rotationArrowsEdgeLength * 2;
            double arrowEdgeFront = +rotationArrowsEdgeLength * 2;


            Point3D leftArrowBBMinimum = new Point3D(offsetX - rotationArrowsEdgeLength, arrowEdgeDown, arrowEdgeBack);
            _leftArrowBBMinimum = leftArrowBBMinimum;
            Point3D leftArrowBBMaximum = new Point3D(-0.08 + headWidth, arrowEdgeUp, arrowEdgeFront);
            _leftArrowBBMaximum = leftArrowBBMaximum;

            // The right box is smaller in y and z: x runs from 0.08 - 0.12 = -0.04 to 0.08 + 0.12
            // + 0.06 = 0.26, and y, z span ±0.06.
            double arrowEdgeRightOffsetHead = -rotationArrowsEdgeLength;
            Point3D rightArrowBBMinimum = new Point3D(0.08 - headWidth, arrowEdgeRightOffsetHead, arrowEdgeRightOffsetHead);  //Der Rechte ArrowGlyph
            _rightArrowBBMinimum = rightArrowBBMinimum;
            double offsetRight = 0.08 + depth;
            Point3D rightArrowBBMaximum = new Point3D(offsetRight + rotationArrowsEdgeLength, rotationArrowsEdgeLength, rotationArrowsEdgeLength);
            _rightArrowBBMaximum = rightArrowBBMaximum;
            // The combined box reaches one head width beyond offsetX and offsetRight in x, giving
            // -0.32..0.32 for r = 0.01, and reuses the left box's y and z range.
            Point3D arrowsBBMinimum = new Point3D(offsetX - headWidth, arrowEdgeDown, arrowEdgeBack);
            m_ArrowsBBMinimum = arrowsBBMinimum;
            Point3D arrowsBBMaximum = new Point3D(offsetRight + headWidth, arrowEdgeUp, arrowEdgeFront);
            m_ArrowsBBMaximum = arrowsBBMaximum;
        }
        #endregion

        #region Dispose Methods

        /// <summary>
        /// The effect drops its device state before a reset and restores it after; once
        /// DestroyManaged has nulled the field, these calls do nothing.
        /// </summary>
        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            this.m_Effect?.OnLostDevice();
        }

        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            this.m_Effect?.OnResetDevice();
        }


        /// <summary>
        /// Managed cleanup goes through DestroyManaged, with base.Dispose(true) in finally; the
        /// disposing == false path touches no managed objects and calls only fnz before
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
                fnz();
            }
            finally
            {
                base.Dispose(false);
            }
        }

        private void DestroyManaged()
        {
            // Unhooks the exact handler instances added in Create, then releases arrows and
            // effect. Each field is cleared after disposal, so a repeated call finds null and
            // skips it. It ends with fnz, which this path shares with the disposing == false path.
            RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)m_OnBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (EventHandler)m_OnAfterDeviceResetHandler;
            m_SceneModel = null;
            {
                ArrowObject tmp = _leftRotationArrow;
                if (tmp != null)
                {
                    ((IDisposable)tmp).Dispose(); _leftRotationArrow = null;
                }
            }
            {
                ArrowObject tmp = _rightRotationArrow;
                if (tmp != null)
                {
                    ((IDisposable)tmp).Dispose(); _rightRotationArrow = null;
                }
            }
            {
                Effect tmp = m_Effect;
                if (tmp != null)
                {
                    ((IDisposable)tmp).Dispose(); m_Effect = null;
                }
            }
            fnz();
        }
        #endregion
    }
}
