using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// An axis-aligned box in ROI coordinates, placed in the world by the ROI's transformation.
    /// </summary>
    public class BoxRoi : RegionOfInterest
    {
        public BoxRoi(Rect3D box)
            : this(box, new Transformation())
        {
        }

        public BoxRoi(Rect3D box, Transformation transformation)
        {
            Box = box;
            CurrentTransform = transformation;
        }

        public Rect3D Box { get; set; }

        /// <summary>
        /// Half the box diagonal.
        /// </summary>
        public override double RoiRadius => Box.IsEmpty ? 0.0 : 0.5 * Math.Sqrt(Box.SizeX * Box.SizeX + Box.SizeY * Box.SizeY + Box.SizeZ * Box.SizeZ);

        public override bool IsRoiPointInside(Point3D point)
        {
            return Box.Contains(point);
        }

        /// <summary>
        /// The eight corners; index bits 0, 1, 2 select whether SizeX, SizeY, SizeZ is added.
        /// </summary>
        public override IEnumerable<Point3D> GetCornerPoints()
        {
            var corners = new List<Point3D>(8);
            if (Box.IsEmpty)
                return corners;
            for (int i = 0; i < 8; i++)
            {
                corners.Add(new Point3D(
                    Box.X + ((i & 1) != 0 ? Box.SizeX : 0.0),
                    Box.Y + ((i & 2) != 0 ? Box.SizeY : 0.0),
                    Box.Z + ((i & 4) != 0 ? Box.SizeZ : 0.0)));
            }
            return corners;
        }
    }
}
