// Copy of part 091's MediaBaseTimeComparer (Evvovik.MediaDisplay.MediaTemplate), which this assembly's layout templates use;
// 091 builds on this assembly and cannot be referenced from it.
namespace Evvovik.Business.MediaDisplay.MediaTemplate;

using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

/// <summary>
/// Sorts frames newest first by creation time stamp.
/// </summary>
internal class MediaBaseTimeComparer : IComparer<IMediaFrameModel>
{
    public int Compare(IMediaFrameModel mediaFrameA, IMediaFrameModel mediaFrameB)
    {
        // order by creation time stamp
        var result = mediaFrameB.MediaRoot.CreationTimeStamp.CompareTo(mediaFrameA.MediaRoot.CreationTimeStamp);

        // Equal time stamps fall back to ascending frame Guid so the order stays stable and
        // deterministic.
        if (result != 0)
            return result;

        // order by media frame guid
        return mediaFrameA.Guid.CompareTo(mediaFrameB.Guid);
    }
}
