using System.Windows.Media.Media3D;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents a slice or region of interest in a volume dataset.
    /// </summary>
    public class Slice
    {
        ///<summary>
        /// Initializes a new instance of the Slice class.
        /// The unit of the values is in mm.
        ///</summary>
        ///<param name="u">The undirected, normalized vector directed from left to right in patient space.</param>
        ///<param name="v">The undirected, normalized vector directed from top to bottom in patient space.</param>
        ///<param name="centerPoint">The center point of the slice in patient space.</param>
        ///<returns>An instance of the Slice class.</returns>
        public Slice(Vector3D u, Vector3D v, Point3D centerPoint)
        {
            // U and V are stored without normalizing or checking that they are perpendicular;
            // callers must pass unit vectors.
            CenterPoint = centerPoint;
            U = u;
            V = v;
        }

        /// <summary>
        /// The U direction of the slice
        /// </summary>
        public Vector3D U { get; set; }

        /// <summary>
        /// The V direction of the slice
        /// </summary>
        public Vector3D V { get; set; }

        /// <summary>
        /// The center point of the slice in patient space.
        /// </summary>
        public Point3D CenterPoint { get; set; }
    }
}
