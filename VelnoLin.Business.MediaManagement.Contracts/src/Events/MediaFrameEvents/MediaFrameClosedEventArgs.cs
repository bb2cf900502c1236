using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents
{
    /// <summary>
    /// The medium of a closed frame and the media to be notified with it.
    /// </summary>
    public sealed class MediaFrameClosedEventArgs
    {
        public MediaFrameClosedEventArgs(Guid mediaGuid, IEnumerable<Guid> additionalMediaGuids)
        {
            MediaGuid = mediaGuid;
            AdditionalMediaGuids = (additionalMediaGuids ?? Enumerable.Empty<Guid>()).ToList();
        }

        public Guid MediaGuid { get; }

        public IReadOnlyList<Guid> AdditionalMediaGuids { get; }
    }
}
