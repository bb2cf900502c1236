using System.Windows.Media.Media3D;
using System.Collections.Generic;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Infinte big RegionOfInterrest
    /// </summary>
    public class UnlimitedIdentityRoi : RegionOfInterest
    {
        /// <summary>
        /// Unlimited radius
        /// </summary>
        public override double RoiRadius => double.PositiveInfinity;

        /// <summary>
        /// Always true
        /// </summary>
        /// <param name="point">Is always in</param>
        /// <returns></returns>
        public override bool IsRoiPointInside(Point3D point)
        {
            // Every point is inside, so this region never filters anything out.
            return true;
        }

        /// <summary>
        /// infinte corners
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Point3D> GetCornerPoints()
        {
            // The corners of a box from negative infinity with infinite size; arithmetic on them
            // yields infinities or NaN.
            return new List<Point3D>(new Rect3D(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity,double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity).GetCornerPoints());
        }
    }
}
