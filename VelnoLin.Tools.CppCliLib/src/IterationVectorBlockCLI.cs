using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A grid of rays through a volume, indexed [column, row]: each ray runs from Start to End in
    /// world coordinates and is sampled NumberOfSamples times at even steps (both ends included).
    /// </summary>
    public class IterationVectorBlockCLI
    {
        public Point3D[,] Start { get; set; }

        public Point3D[,] End { get; set; }

        public uint[,] NumberOfSamples { get; set; }

        public int Width => Start?.GetLength(0) ?? 0;

        public int Height => Start?.GetLength(1) ?? 0;

        /// <summary>
        /// The ray at column <paramref name="x"/>, row <paramref name="y"/>.
        /// </summary>
        public IterationVectorCLI this[int x, int y] => new IterationVectorCLI
        {
            Start = Start[x, y],
            End = End[x, y],
            NumberOfSamples = NumberOfSamples[x, y]
        };
    }
}
