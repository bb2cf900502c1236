namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    using System;

    /// <summary>
    /// Represents a media that can be manually locked/unlocked in the background (e.g. to keep in memory).
    /// </summary>
    public abstract class UnlockableMedia
    {
        protected UnlockableMedia()
        {
        }

        /// <summary>
        /// Derived media receive the unlock callback here; the member is internal, so only this
        /// assembly can supply or invoke it.
        /// </summary>
        internal abstract void EnableUnlockMedia(Action unlock);
    }
}
