/*
 * Result of attaching media: the new extension media info plus a callback for releasing locks.
 * ReleaseLock runs that callback on every call.
 */
using System;
using Evvovik.Api.Planning.V4.MediaModelTypes;

namespace Evvovik.Api.Planning.V4.Runtime.Media
{
    public class MediaAttachResult
    {
        private readonly Action _releaseLocks;

        internal MediaAttachResult(ExtensionMediaInfo mediaInfo, Action releaseLocks)
        {
            _releaseLocks = releaseLocks;
            MediaInfo = mediaInfo;
        }

        public ExtensionMediaInfo MediaInfo { get; private set; }

        public void ReleaseLock()
        {
            _releaseLocks();
        }
    }
}
