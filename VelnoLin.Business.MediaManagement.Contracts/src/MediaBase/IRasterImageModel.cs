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

        /// <summary>
        /// Takes over imported pixel data; <paramref name="isImport"/> marks it as an import of a file,
        /// <paramref name="deleteDisplayPixelDataOptionalChild"/> drops a stored display version of the
        /// pixels so that it is built again from the imported ones.
        /// </summary>
        void Import(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource, bool isImport = false, bool deleteDisplayPixelDataOptionalChild = false);

        IOwsRasterImage MirrorAndRotate();

        /// <summary>Loads stored pixel data (as saved, not an import).</summary>
        void Load(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource);

        /// <summary>The source of the image as stored, before any view processing.</summary>
        IRasterImageSource GetDefaultSourceInstance();
    }
}
