using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The focus point of a volume frame: a position given in the coordinates of a region of
    /// interest (<see cref="RoiPosition"/>), placed in the volume by the region's transformation
    /// (<see cref="Position"/>). Immutable: the Change methods return a moved copy.
    /// </summary>
    public abstract class OwsFocusPoint : IOwsFocusPoint
    {
        protected OwsFocusPoint(RegionOfInterest roi, Point3D roiPosition)
        {
            RoiBase = roi;
            RoiPosition = roiPosition;
        }

        /// <summary>
        /// The region the position is given in; null while the frame has no region (the ROI
        /// position is then the volume position).
        /// </summary>
        protected RegionOfInterest RoiBase { get; }

        public Point3D RoiPosition { get; }

        /// <summary>The position in volume (world) coordinates.</summary>
        public Point3D Position => RoiBase == null ? RoiPosition : RoiBase.RoiToWorld(RoiPosition);

        /// <summary>
        /// The focus point moved to <paramref name="position"/> (volume coordinates), kept in its
        /// region.
        /// </summary>
        public OwsFocusPoint ChangePosition(Point3D position)
        {
            var roiPosition = RoiBase == null ? position : RoiBase.WorldToRoi(position);
            return ChangeRoiPosition(roiPosition);
        }

        /// <summary>
        /// The focus point moved to <paramref name="roiPosition"/> (region coordinates), kept in
        /// its region.
        /// </summary>
        public OwsFocusPoint ChangeRoiPosition(Point3D roiPosition)
        {
            return CreateCopy(ClampToRoi(roiPosition));
        }

        /// <summary>
        /// The nearest position inside the region; unchanged where the region sets no bounds.
        /// </summary>
        protected virtual Point3D ClampToRoi(Point3D roiPosition)
        {
            return roiPosition;
        }

        /// <summary>A focus point of the same kind and region at <paramref name="roiPosition"/>.</summary>
        protected abstract OwsFocusPoint CreateCopy(Point3D roiPosition);

        public override string ToString() => $"{GetType().Name}(ROI {RoiPosition}, world {Position})";
    }
}
