/*
 * Holds a read-only point with double coordinates.
 */
namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    public sealed class Vertex
    {
        private readonly double _y;
        private readonly double _z;
        private readonly double _x;

        /// <summary>
        /// A vertex built this way has all three coordinates at zero.
        /// </summary>
        public Vertex()
        {
        }

        /// <summary>
        /// The fields cannot change after construction because they are readonly and the properties
        /// have no setter.
        /// </summary>
        public Vertex(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Z { get { return _z; } }
    }
}
