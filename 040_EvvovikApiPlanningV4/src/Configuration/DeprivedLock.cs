using System;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// A medium whose write lock the workspace lost (another station took it over); the workspace then closes.
    /// </summary>
    public sealed class DeprivedLock
    {
        public DeprivedLock(Guid mediaGuid, string owner)
        {
            MediaGuid = mediaGuid;
            Owner = owner;
        }

        public Guid MediaGuid { get; }

        /// <summary>
        /// The station holding the lock now, when known.
        /// </summary>
        public string Owner { get; }
    }
}
