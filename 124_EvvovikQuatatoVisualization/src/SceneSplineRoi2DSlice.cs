/*
 * A slice scene whose region of interest is typed as a spline-defined ROI. Its projected ROI
 * bounds come from where the scene extent meets the projection plane.
 */
using System.Linq;
using System.Windows;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public class SceneSplineRoi2DSlice : Scene2DSlice
    {
        public new SplineDefinedRoi RegionOfInterest
        {
            get => base.RegionOfInterest as SplineDefinedRoi;
            set => base.RegionOfInterest = value;
        }

        public override void CalculateProjectedRoiBoundingBox(RenderDeviceDimensions dims, out Rect framebufferRect, out Rect canvasRect, System.Windows.Media.Media3D.Matrix3D worldToSliceTransform)
        {
            // The intersection uses SceneExtent, not RegionOfInterest.
            var roiPointsWorldVolume = SceneExtent.GetIntersectionPointsWithPlane(ProjectionPlane);
            var roiPointsFramebuffer = roiPointsWorldVolume.Select(p => PatientToFramebuffer(p));
            // Only the canvas mapping uses the given device dimensions, and both rectangles bound
            // the same intersection points.
            var roiPointsCanvas = roiPointsWorldVolume.Select(p => PatientToCanvas(p, dims));
            framebufferRect = roiPointsFramebuffer.GetBoundingRect();
            canvasRect = roiPointsCanvas.GetBoundingRect();
        }
    }
}
