using System;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Holds a media information related to be locked media.
    /// </summary>
    internal class MediaLockContext
    {
        public MediaLockContext(Action unlockAction)
        {
            // The stored action releases the media locked in SetContext.
            UnlockAction = unlockAction;
        }

        /// <summary>
        /// Gets the provider which unlocks all lock handles associated with this system.
        /// </summary>
        public Action UnlockAction { get; }
    }
}
