using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// One ray through a volume in world coordinates, sampled NumberOfSamples times at even steps
    /// from Start to End (both ends included).
    /// </summary>
    public class IterationVectorCLI
    {
        public Point3D Start { get; set; }

        public Point3D End { get; set; }

        public uint NumberOfSamples { get; set; }
    }
}
