/*
 * Holds an integer 3D point whose X, Y and Z are set only through the constructor.
 */
namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    public struct Point3D
    {
        /// <summary>
        /// The call to this() zeroes the backing fields so that the property setters may be used
        /// inside a struct constructor.
        /// </summary>
        public Point3D(int x, int y, int z) : this()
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
