using System.Collections.Generic;
using System.Threading;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// Gives the media a file importer found.
    /// </summary>
    public interface IMediaInfoSource
    {
        List<MediaInfo> GetMediaInfos(CancellationToken token);
    }
}
