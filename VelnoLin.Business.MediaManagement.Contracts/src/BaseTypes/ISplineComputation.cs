using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// Computes points along the panorama spline of a volume.
    /// </summary>
    public interface ISplineComputation
    {
        IEnumerable<Point3D> CreateFreehandAnnotationPoints(Point3D roiPosition);

        IList<Point3D> CreatePointsForSplineHull(double halfThickness, double depth);

        /// <summary>
        /// Length of the sampled spline (panorama curve) in volume units.
        /// </summary>
        double Length { get; }

        /// <summary>The samples along the curve, first to last control point.</summary>
        IList<Point3D> SampledPoints { get; }

        /// <summary>The unit normals of the curve at the samples, in the axial plane.</summary>
        IList<Vector3D> SampledNormals { get; }
    }
}
