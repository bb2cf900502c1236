using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// A region of 3D space in its own (ROI) coordinates, placed in the world by
    /// <see cref="CurrentTransform"/>.
    /// </summary>
    public abstract class RegionOfInterest : ITransformable
    {
        private Transformation _currentTransform = new Transformation();

        /// <summary>
        /// ROI to world transformation; never null.
        /// </summary>
        public Transformation CurrentTransform
        {
            get { return _currentTransform; }
            set { _currentTransform = value ?? new Transformation(); }
        }

        /// <summary>
        /// Radius of the sphere around the ROI centre that holds the whole region (ROI units).
        /// </summary>
        public abstract double RoiRadius { get; }

        /// <summary>
        /// True if the point, given in ROI coordinates, lies in the region.
        /// </summary>
        public abstract bool IsRoiPointInside(Point3D point);

        /// <summary>
        /// The corners of the region's bounding box in ROI coordinates.
        /// </summary>
        public abstract IEnumerable<Point3D> GetCornerPoints();

        /// <summary>
        /// True if the point, given in world coordinates, lies in the region.
        /// </summary>
        public bool IsWorldPointInside(Point3D worldPoint)
        {
            return IsRoiPointInside(WorldToRoi(worldPoint));
        }

        public Point3D RoiToWorld(Point3D roiPoint)
        {
            return CurrentTransform.GetFinalMatrix().Transform(roiPoint);
        }

        public Point3D WorldToRoi(Point3D worldPoint)
        {
            return CurrentTransform.GetInverseFinalMatrix().Transform(worldPoint);
        }

        /// <summary>
        /// A copy with its own transformation object.
        /// </summary>
        public virtual RegionOfInterest Clone()
        {
            var clone = (RegionOfInterest)MemberwiseClone();
            clone._currentTransform = _currentTransform.Clone();
            return clone;
        }
    }
}
