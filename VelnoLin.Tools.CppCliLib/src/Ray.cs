using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A ray segment in 3D from Start to End. Setting Direction moves End to Start + Direction.
    /// </summary>
    public class Ray
    {
        public Point3D Start { get; set; }

        public Point3D End { get; set; }

        /// <summary>
        /// End minus Start; its length is the length of the segment.
        /// </summary>
        public Vector3D Direction
        {
            get { return End - Start; }
            set { End = Start + value; }
        }

        /// <summary>
        /// Direction scaled to unit length (the zero vector stays zero).
        /// </summary>
        public Vector3D NormalizedDirection
        {
            get
            {
                var direction = Direction;
                if (direction.LengthSquared > 0)
                    direction.Normalize();
                return direction;
            }
        }

        public double Length => Direction.Length;

        /// <summary>
        /// The point at <paramref name="t"/> along the segment: 0 is Start, 1 is End.
        /// </summary>
        public Point3D GetPoint(double t)
        {
            return Start + t * Direction;
        }

        public override string ToString() => $"Ray({Start} -> {End})";
    }
}
