using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Specialized scene class for representing a 2d slice of a three-dimensional scene with a box region of intrest
    /// </summary>
    public abstract class SceneBoxRoi2DSlice : Scene2DSlice
    {


        /// <summary>
        /// Gets or sets the region in patient coordinate system for which this <see cref="Scene"/> is responsible.
        /// </summary>
        /// <value>The region of interest in the western patient coordinate system.</value>
        public new BoxRoi RegionOfInterest
        {
            // Returns null when the base region is not a BoxRoi.
            get => base.RegionOfInterest as BoxRoi;
            set => base.RegionOfInterest = value;
        }

        public override bool IsPointInsideROI(Point canvasPosition)
        {
            Rect boundsNone, boundsRoi;
            // The slice-to-world transform is inverted to get world-to-slice, which the bounding
            // box calculation expects.
            Matrix3D worldToSlice = ProjectionPlane.GetToWorldTransformation();
            worldToSlice.Invert();
            CalculateProjectedRoiBoundingBox(out boundsNone, out boundsRoi, worldToSlice);
            // The test uses the axis-aligned canvas bounds of the projected region, not its exact
            // outline.
            return boundsRoi.Contains(canvasPosition);
        }

        public override Point ClipCanvasPositionToROI(Point canvasPosition)
        {
            Rect boundsNone, boundsRoi;
            Matrix3D worldToSlice = ProjectionPlane.GetToWorldTransformation();
            worldToSlice.Invert();
            CalculateProjectedRoiBoundingBox(out boundsNone, out boundsRoi, worldToSlice);
            return ClampCanvasPosition(canvasPosition, boundsRoi);
        }

        public override Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb)
        {
            Rect boundsNone, boundsRoi;
            Matrix3D worldToSlice = ProjectionPlane.GetToWorldTransformation();
            worldToSlice.Invert();
            CalculateProjectedRoiBoundingBox(out boundsNone, out boundsRoi, worldToSlice);

            // The whole box is shifted back inside the region, and only the resulting top-left
            // shift is applied to the reference.
            var offsetBounded = objectBoundsAabb.MoveWithinBounds(offset, boundsRoi);
            var offsetCorrected = offsetBounded.TopLeft - objectBoundsAabb.TopLeft;

            return ref2D + offsetCorrected;
        }
    }
}
