using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Writes raster images into image files of the supported formats.
    /// </summary>
    public interface IRasterImageFileExporter
    {
        List<CodecFileFormat> GetSupportedFileFormats();

        /// <summary>
        /// Encodes the pixel data in the format formatKey names; anonymize leaves patient data out
        /// of the file's metadata.
        /// </summary>
        Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, string formatKey, IMediaBaseModel mediaBaseModel, bool anonymize);
    }
}
