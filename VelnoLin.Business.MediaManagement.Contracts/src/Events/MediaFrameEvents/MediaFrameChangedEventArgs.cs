
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// Names the medium whose frame was changed (rotated or mirrored).
    /// </summary>
    public class MediaFrameChangedEventArgs
    {
        public MediaFrameChangedEventArgs(Guid mediaGuid)
        {
            MediaGuid = mediaGuid;
        }

        public Guid MediaGuid { get; }
    }
}
