using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Writes media into files of the formats it supports; the importer/exporter locator hands out
    /// exporters by file extension.
    /// </summary>
    public interface IMediaFileExporter
    {
        List<CodecFileFormat> GetSupportedFileFormats();
    }
}
