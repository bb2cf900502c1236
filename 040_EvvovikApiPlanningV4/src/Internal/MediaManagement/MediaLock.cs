using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Pairs a locked model with the callback that releases its locks; MediaLockHelper keys these
    /// records by the model's guid.
    /// </summary>
    internal class MediaLock
    {
        /// <summary>
        /// Class which contains informations about mediaLocks.
        /// </summary>
        /// <param name="mediaBaseModel">Data object.</param>
        /// <param name="unlock">Unlock method.</param>
        public MediaLock(IMediaBaseModel mediaBaseModel, Action unlock)
        {
            MediaBaseModel = mediaBaseModel;
            Unlock = unlock;
        }

        /// <summary>
        /// Gets the data object.
        /// </summary>
        public IMediaBaseModel MediaBaseModel { get; }

        /// <summary>
        /// Gets the unlock callback.
        /// </summary>
        public Action Unlock { get; }
    }
}
