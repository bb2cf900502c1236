using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The display state of a raster image medium kept as external metadata of the medium: how the
    /// stored pixels are rotated (degrees) and mirrored when shown.
    /// </summary>
    public class RasterImageMetadata
    {
        public double Rotation { get; set; }

        public AxisAligned2DMirroring Mirroring { get; set; }
    }
}
