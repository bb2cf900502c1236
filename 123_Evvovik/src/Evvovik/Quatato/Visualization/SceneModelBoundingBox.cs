/*
 * Draws wireframe helpers for the volumetric scene: the three world axes, the scene extent box,
 * the region-of-interest box and that same box after its current transform. Activation creates six
 * line renderers. Each gets a pen getter and a point-list getter as delegates, together with
 * LineRenderMode.LineStrip, so the renderer obtains points by calling back into this model instead
 * of receiving copies at activation. All three box outlines come from CalcPointsForBox, which
 * orders corner and centre points for a single strip. SceneModelVolume3D creates this model and
 * activates it only when PresentationConfiguration.RenderBoundingBox is set.
 */
namespace Evvovik.Quatato.Visualization
{
    using VelnoLin.Tools.Domain.Core;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Utilities;

    public partial class SceneModelBoundingBox : SceneModel<Scene3DVolumetric>
    {
        /// <summary>
        /// Each pen is paired with one point source in OnActivate. The getters return whatever the
        /// fields hold at the moment they are called.
        /// </summary>
        private Pen _penBB;
        private Pen _penTransBB;
        private Pen _penSceneExtent;
        private Pen _penX;
        private Pen _penY;
        private Pen _penZ;
        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> _worldAxisX;
        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> _worldAxisY;
        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> _worldAxisZ;

        /// <summary>
        /// Each call creates one renderer, and the renderers are added in the order of these calls.
        /// </summary>
        protected override void OnActivate()
        {
            Add(GetPenXAxis, GetPointsXAxis);
            Add(GetPenYAxis, GetPointsYAxis);
            Add(GetPenZAxis, GetPointsZAxis);
            Add(GetPenForSceneExtentBox, GetPointsForSceneExtentBox);
            Add(GetPenForBoundingBox, GetPointsForBoundingBox);
            Add(GetPenForTransformedBoundingBox, GetPointsForTransformedBoundingBox);
        }

        private Pen GetPenXAxis()
        {
            return _penX;
        }

        private Pen GetPenYAxis()
        {
            return _penY;
        }

        private Pen GetPenZAxis()
        {
            return _penZ;
        }

        private Pen GetPenForBoundingBox()
        {
            return _penBB;
        }

        private Pen GetPenForTransformedBoundingBox()
        {
            return _penTransBB;
        }

        private Pen GetPenForSceneExtentBox()
        {
            return _penSceneExtent;
        }

        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> GetPointsXAxis()
        {
            return _worldAxisX;
        }

        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> GetPointsYAxis()
        {
            return _worldAxisY;
        }

        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> GetPointsZAxis()
        {
            return _worldAxisZ;
        }

        /// <summary>
        /// Only a region of interest whose runtime type is exactly BoxRoi yields points. Any other
        /// kind, including types derived from BoxRoi, gives an empty list, so this renderer has
        /// nothing to draw.
        /// </summary>
        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> GetPointsForBoundingBox()
        {
            RegionOfInterest roi = Scene.RegionOfInterest;
            if (roi.GetType() == typeof (BoxRoi))
            {
                var box = ((BoxRoi) roi).Box;
                return CalcPointsForBox(box);
            }

            return new System.Collections.Generic.List<System.Windows.Media.Media3D.Point3D>();
        }

        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> GetPointsForTransformedBoundingBox()
        {
            RegionOfInterest roi = Scene.RegionOfInterest;
            if (roi.GetType() == typeof (BoxRoi))
            {
                // The final matrix of the ROI's current transform is applied to the untransformed
                // outline through TransformPoints. This strip therefore shows the box where the
                // transform places it, while GetPointsForBoundingBox shows it in its own
                // coordinates.
                var transform = roi.CurrentTransform.GetFinalMatrix();

                var box = ((BoxRoi) roi).Box;
                return TransformPoints(CalcPointsForBox(box), transform);
            }

            return new System.Collections.Generic.List<System.Windows.Media.Media3D.Point3D>();
        }

        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> GetPointsForSceneExtentBox()
        {
            // Unlike the ROI outlines, this one is always produced, from the scene extent's Box.
            var extent = Scene.SceneExtent.Box;

            return CalcPointsForBox(extent);
        }

        /// <summary>
        /// Worked example: a box at (0,0,0) with size (10,20,30) gives left 0, right 10, top 0,
        /// bottom 20, back 0, front 30 and centre (5,10,15).
        /// </summary>
        private System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D> CalcPointsForBox(System.Windows.Media.Media3D.Rect3D box)
        {
            double left = box.X;
            double top = box.Y;
            double back = box.Z;

            double right = box.X + box.SizeX;
            double bottom = box.Y + box.SizeY;
            double front = box.Z + box.SizeZ;

            double xo = box.X + box.SizeX/2;
            double yo = box.Y + box.SizeY/2;
            double zo = box.Z + box.SizeZ/2;

            // The order matters because the points are drawn as one line strip, each joined to the
            // one before it. The list ends with 30 points: 24 for the box and 6 for the crosshair.
            System.Collections.Generic.List<System.Windows.Media.Media3D.Point3D> points = new System.Collections.Generic.List<System.Windows.Media.Media3D.Point3D>();

            // bottom
            points.Add(new System.Windows.Media.Media3D.Point3D(right, top, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, top, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, bottom, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, bottom, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, bottom, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, bottom, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, top, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, top, back));

            // restart
            points.Add(new System.Windows.Media.Media3D.Point3D(right, top, front));

            // right
            points.Add(new System.Windows.Media.Media3D.Point3D(right, top, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, bottom, front));

            points.Add(new System.Windows.Media.Media3D.Point3D(right, bottom, back));

            // back
            points.Add(new System.Windows.Media.Media3D.Point3D(left, top, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, top, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, bottom, front));

            points.Add(new System.Windows.Media.Media3D.Point3D(left, bottom, back));

            // top
            points.Add(new System.Windows.Media.Media3D.Point3D(right, bottom, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, top, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, bottom, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(right, top, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, bottom, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, top, back));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, bottom, front));
            points.Add(new System.Windows.Media.Media3D.Point3D(left, top, front));

            //crosshair
            float fOffset2 = 5.0f;

            System.Windows.Media.Media3D.Point3D X1 = new System.Windows.Media.Media3D.Point3D(xo + fOffset2, yo, zo);
            points.Add(new System.Windows.Media.Media3D.Point3D(xo, yo, zo));
            points.Add(X1);
            System.Windows.Media.Media3D.Point3D Y1 = new System.Windows.Media.Media3D.Point3D(xo, yo + fOffset2, zo);
            points.Add(new System.Windows.Media.Media3D.Point3D(xo, yo, zo));
            points.Add(Y1);
            points.Add(new System.Windows.Media.Media3D.Point3D(xo, yo, zo));
            points.Add(new System.Windows.Media.Media3D.Point3D(xo, yo, zo + fOffset2));

            return points;
        }

        /// <summary>
        /// All six renderers share the priority registered for SceneModelBoundingBox and this
        /// model's scene, and AddRenderer registers each one with the model.
        /// </summary>
        private void Add(System.Func<Pen> penSource, System.Func<System.Collections.Generic.IList<System.Windows.Media.Media3D.Point3D>> pointSource)
        {
            RendererLines rendererAxis = new RendererLines(Priorities.Renderers[typeof(SceneModelBoundingBox)], Scene, pointSource, LineRenderMode.LineStrip, penSource);
            AddRenderer(rendererAxis);
        }
    }
}
