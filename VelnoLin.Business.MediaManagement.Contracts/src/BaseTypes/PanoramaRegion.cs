using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The panorama curve of a volume: its up direction, thickness and height.
    /// </summary>
    public sealed class PanoramaRegion
    {
        public Vector3D Up { get; }

        public double Thickness { get; }

        public double Height { get; }

        public PanoramaRegion Clone() => (PanoramaRegion)MemberwiseClone();
    }
}
