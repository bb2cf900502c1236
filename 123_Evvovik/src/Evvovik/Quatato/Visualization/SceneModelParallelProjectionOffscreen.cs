/*
 * Produces a 2D image of a volume by offscreen parallel projection. Activation adds a
 * Renderer2DImage to the model and separately creates a RendererParallelProjectionOffscreen, which
 * is kept in m_renderer. GetImage runs that renderer, reads its result and optionally applies a
 * filter, and deactivation disposes it. The model also supplies the volume id that the renderer
 * passes to its effect.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Core.Extensions;
using VelnoLin.Infrastructure.Core.Interfaces;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelParallelProjectionOffscreen : SceneModelVolume2DImage<Scene2DSlice>
    {
        private double m_width;
        private double m_height;
        private Guid m_volumeID;
        private SceneExtent m_sceneExtent;
        private RendererBase m_renderer;
        private OrientedRectangle m_renderRectangle;
        public SceneModelParallelProjectionOffscreen(SceneModelConfig<Scene2DSlice> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction)
            : base(config, volume, transferFunction)
        {
            bool flag = false;
            try
            {
                // The volume's OriginalID is kept as VolumeID, which the offscreen renderer reads
                // in its Create.
                ImageCalculationCompleted = true;

                Guid id = volume.OriginalID;
                m_volumeID = id;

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

        public override Image2DUShortCli GetImage()
        {
            // The as-cast yields null for another renderer type and also before activation or
            // after deactivation, since OnDeactivate clears m_renderer. GetImage therefore throws
            // ArgumentException in each of those cases.
            RendererParallelProjectionOffscreen m_renderer = this.m_renderer as RendererParallelProjectionOffscreen;
            if (m_renderer == null)
            {
                throw new ArgumentException("Renderer must be a RendererParallelProjectionOffscreen");
            }
            m_renderer.Render();
            Image2DUShortCli result = m_renderer.Result;
            // The filter receives a pointer to the result's pixel buffer, along with 65535 (the
            // largest unsigned 16-bit value), stride, width, height and Gray16. The same image
            // object is then returned.
            if (FilterFunction != null)
            {
                QuatatoFilterData nagToQuatatoFilterData = new QuatatoFilterData(result.ImageDataPtr,
                                     65535,
                                     result.Stride,
                                     result.Width,
                                     result.Height, PixelFormats.Gray16);
                FilterFunction(nagToQuatatoFilterData);
            }
            return result;
        }

        protected override void OnDeactivate()
        {
            RendererBase renderer = m_renderer;
            if (renderer != null)
            {
                renderer.Dispose();
            }
            m_renderer = null;
        }

        public override OrientedRectangle RenderRectangle
        {
            get { return m_renderRectangle; }
        }

        public override Scene SceneBase
        {
            get
            {
                return base.Scene;
            }
        }

        public Guid VolumeID
        {
            get { return m_volumeID; }
        }

        public double Width
        {
            get { return m_width; }
        }

        public double Height
        {
            get { return m_height; }
        }

        protected override void OnActivate()
        {
            // Both renderers use the priority registered for this type. Only the 2D image renderer
            // goes through AddRenderer; the offscreen one is stored for GetImage.
            AddRenderer(new Renderer2DImage(Priorities.Renderers[typeof(SceneModelParallelProjectionOffscreen)], (ISceneModelOrientedImageFromProjection)(object)this));
            m_renderer = new RendererParallelProjectionOffscreen(Priorities.Renderers[typeof(SceneModelParallelProjectionOffscreen)], Scene, this);
        }

        /// <summary>
        /// Compute the render rectangle.
        /// </summary>
        /// <remarks>
        /// The render rectangle in this scene is in local coordinates, in a unit of one mm.
        /// </remarks>
        private OrientedRectangle ComputeRenderRectangle(double widthMm, double heightMm)
        {
            // The rectangle is centred on the local origin. For 200 by 100 mm, P is (-100, -50,
            // 0), U is (200, 0, 0) and V is (0, 100, 0), so P + U + V is the corner (100, 50, 0).
            OrientedRectangle nagOrientedRectangle = new OrientedRectangle();

            Vector3D uVector = new Vector3D(widthMm, 0, 0);
            nagOrientedRectangle.U = uVector;

            Vector3D vVector = new Vector3D(0, heightMm, 0);
            nagOrientedRectangle.V = vVector;

            Point3D originPoint = new Point3D(widthMm * -0.5, heightMm * -0.5, 0);
            nagOrientedRectangle.P = originPoint;

            return nagOrientedRectangle;
        }

        private Point3D TransformPoints(Point3D point)
        {
            // The matrix is read on each call, so later changes to the region of interest's
            // transform apply to subsequent points.
            Matrix3D m = Scene.RegionOfInterest.CurrentTransform.Matrix;

            Point3D transformedPoint = m.Transform(point);
            return transformedPoint;
        }
    }
}
