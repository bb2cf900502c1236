/*
 * Integer 3D position value type; default is (0, 0, 0).
 */
namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public struct Point3D
    {
        /// <summary>
        /// Chains to this() so all fields are assigned before the property setters run.
        /// </summary>
        public Point3D(int x, int y, int z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }
    }
}
