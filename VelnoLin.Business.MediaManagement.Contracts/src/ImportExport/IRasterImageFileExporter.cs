using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Writes raster images into image files of the supported formats.
    /// </summary>
    public interface IRasterImageFileExporter
    {
        List<CodecFileFormat> GetSupportedFileFormats();
    }
}
