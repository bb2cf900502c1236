/*
 * Wraps one MediaInfo in a one-element list so that it can be handed to anything expecting an
 * IMediaInfoSource.
 */
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.MediaImExport;

public class SingleMediaInfoSource : IMediaInfoSource
{
    private readonly List<MediaInfo> _mediaInfos;

    public SingleMediaInfoSource(MediaInfo mediaInfo)
    {
        _mediaInfos = new List<MediaInfo> { mediaInfo };
    }

    /// <summary>
    /// The token is ignored, and the same list instance is returned on every call, so changes a
    /// caller makes to it show up in later calls.
    /// </summary>
    public List<MediaInfo> GetMediaInfos(CancellationToken token)
    {
        return _mediaInfos;
    }
}
