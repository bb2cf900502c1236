using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using Evvovik.Api.Planning.V5.MediaModelTypes;

namespace Evvovik.Api.Planning.V5.Runtime.Media
{
    /// <summary>
    /// POCO class which represents the result of <see cref="M:Evvovik.Api.Planning.V5.BridgeInternal.AttachMedia(System.Guid,System.Guid,System.Guid)" />.
    /// </summary>
    public sealed class MediaAttachResult
    {
        /// <summary>
        /// This may be null, meaning there is no lock to release, and ReleaseLock then does
        /// nothing.
        /// </summary>
        private readonly Action _releaseLocks;

        /// <summary>
        /// Gets the media information of the attached media.
        /// </summary>
        public ExtensionMediaInfo MediaInfo { get; private set; }

        /// <summary>
        /// The media info is required, but the release callback is optional.
        /// </summary>
        internal MediaAttachResult(ExtensionMediaInfo mediaInfo, Action releaseLocks)
        {
            if (mediaInfo == null)
            {
                throw new ArgumentNullException("mediaInfo", "The parameter 'mediaInfo' of type '" + typeof(ExtensionMediaInfo).FullName + "' must not be NULL.");
            }
            MediaInfo = mediaInfo;
            _releaseLocks = releaseLocks;
        }

        /// <summary>
        /// Releases a potentially existing media lock.
        /// </summary>
        /// <remarks>If you don't release the lock, Sidexis may show an error prompt while it's shutting down.</remarks>
        public void ReleaseLock()
        {
            // The delegate is copied to a local before the null check and the call, so the check
            // and the call always use the same reference. Calling ReleaseLock more than once runs
            // the callback each time, so that callback must tolerate repeat calls.
            Action releaseLocks = _releaseLocks;
            if (releaseLocks == null)
            {
                return;
            }
            releaseLocks();
        }
    }
}
