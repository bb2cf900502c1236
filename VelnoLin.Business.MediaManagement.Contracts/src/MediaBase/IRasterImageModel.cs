using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A 2D raster image medium.
    /// </summary>
    public interface IRasterImageModel : IMediaBaseModel
    {
        double Rotation { get; set; }

        AxisAligned2DMirroring Mirroring { get; set; }

        void Import(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource);

        IOwsRasterImage MirrorAndRotate();
    }
}
