using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// Reads the media of the file types it supports.
    /// </summary>
    public interface IMediaFileImporter
    {
        bool CanFilesBeDirectoryMonitored { get; }

        List<string> GetSupportedFileExtensions();

        IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider);
    }
}
