using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using System;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Typed view over the base bag; the payload is stored untyped in ExtensionModelBagBase and
    /// cast back on read.
    /// </summary>
    public sealed class ExtensionModelBag<TModel> : ExtensionModelBagBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionModelBag{TModel}"/> class.
        /// </summary>
        /// <param name="payload">The underlying payload of the ExtensionMedia.</param>
        /// <param name="mediaInfo">The ExtensionMedia's media information.</param>
        /// <param name="lockLevel">The ExtensionMedia's lock level.</param>
        /// <param name="unlock">An action used for releasing the ExtensionMedia.</param>
        /// <param name="delete">An action used for deleting the ExtensionMedia.</param>
        /// <param name="logger">A logger instance.</param>
        internal ExtensionModelBag(TModel payload, ExtensionMediaInfo mediaInfo,
                                                                LockLevel lockLevel,
                                                                Action unlock, Action delete,
                                                                ILogger logger)
                                                                : base(payload, mediaInfo, lockLevel, unlock, delete, logger)
        {
        }

        /// <summary>
        /// Gets the underlying payload of the ExtensionMedia.
        /// </summary>
        /// <value>The payload.</value>
        public new TModel Payload { get { return (TModel)base.Payload; } }
    }
}
