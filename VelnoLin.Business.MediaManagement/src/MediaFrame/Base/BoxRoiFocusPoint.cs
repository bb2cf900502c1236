using System;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The focus point of a planar or 3D volume frame. Its region is the volume box in normalized
    /// coordinates (the unit cube, the standard slice rectangles live there), placed on the
    /// volume's extent by the region's transformation; the position always stays inside the box.
    /// </summary>
    public class BoxRoiFocusPoint : OwsFocusPoint, IBoxRoiFocusPoint
    {
        /// <summary>The unit cube, the normalized volume box.</summary>
        public static readonly Rect3D UnitBox = new Rect3D(0, 0, 0, 1, 1, 1);

        /// <summary>The centre of the unit cube placed nowhere (identity transformation).</summary>
        public BoxRoiFocusPoint()
            : this(new BoxRoi(UnitBox), new Point3D(0.5, 0.5, 0.5))
        {
        }

        public BoxRoiFocusPoint(BoxRoi roi, Point3D roiPosition)
            : base(roi ?? throw new ArgumentNullException(nameof(roi)), ClampToBox(roi.Box, roiPosition))
        {
        }

        public BoxRoi Roi => (BoxRoi)RoiBase;

        /// <summary>
        /// The focus point at the centre of <paramref name="extent"/>: the unit box scaled and moved
        /// onto the extent.
        /// </summary>
        public static BoxRoiFocusPoint ForExtent(Rect3D extent)
        {
            var matrix = Matrix3D.Identity;
            if (!extent.IsEmpty)
            {
                matrix.Scale(new Vector3D(extent.SizeX, extent.SizeY, extent.SizeZ));
                matrix.Translate(new Vector3D(extent.X, extent.Y, extent.Z));
            }

            return new BoxRoiFocusPoint(new BoxRoi(UnitBox, new Transformation(matrix)), new Point3D(0.5, 0.5, 0.5));
        }

        IBoxRoiFocusPoint IBoxRoiFocusPoint.ChangePosition(Point3D position) => (BoxRoiFocusPoint)ChangePosition(position);

        IBoxRoiFocusPoint IBoxRoiFocusPoint.ChangeRoiPosition(Point3D roiPosition) => (BoxRoiFocusPoint)ChangeRoiPosition(roiPosition);

        protected override Point3D ClampToRoi(Point3D roiPosition) => ClampToBox(Roi.Box, roiPosition);

        protected override OwsFocusPoint CreateCopy(Point3D roiPosition) => new BoxRoiFocusPoint(Roi, roiPosition);

        private static Point3D ClampToBox(Rect3D box, Point3D p)
        {
            if (box.IsEmpty)
                return p;

            return new Point3D(
                Clamp(p.X, box.X, box.X + box.SizeX),
                Clamp(p.Y, box.Y, box.Y + box.SizeY),
                Clamp(p.Z, box.Z, box.Z + box.SizeZ));
        }

        private static double Clamp(double value, double min, double max)
        {
            return double.IsNaN(value) ? value : Math.Max(min, Math.Min(max, value));
        }
    }
}
