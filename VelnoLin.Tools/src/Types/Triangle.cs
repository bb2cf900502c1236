namespace VelnoLin.Tools.Types
{
    /// <summary>A mesh triangle: the indices of its three vertices (counter-clockwise).</summary>
    public struct Triangle
    {
        public Triangle(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; }

        public int Y { get; }

        public int Z { get; }
    }
}
