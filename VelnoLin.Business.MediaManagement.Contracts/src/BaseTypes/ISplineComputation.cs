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
    }
}
