using System;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts.License
{
    /// <summary>
    /// Event for license updates.
    /// </summary>
    public class LicenseInfoUpdatedEvent : OwsCompositePresentationEvent<LicenseInfoUpdatedArgs>
    {
        /// <summary>
        /// Creates a new LicenseInfoUpdateEvent.
        /// </summary>
        public LicenseInfoUpdatedEvent()
        {
        }
    }

    /// <summary>
    /// Custom LicenseInfoUpdatedEventArgs for the LicenseInfoUpdatedEvent.
    /// </summary>
    public class LicenseInfoUpdatedArgs
    {
        #region Constructors
        /// <summary>
        /// Creates a new LicenseInfoUpdatedArgs.
        /// </summary>
        /// <param name="senderGuid">Sender guid.</param>
        public LicenseInfoUpdatedArgs(Guid senderGuid)
        {
            // Lets receivers tell which client sent the update, for example to ignore updates they
            // sent themselves.
            ClientSenderGuid = senderGuid;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the client sender guid.
        /// </summary>
        public Guid ClientSenderGuid { get; private set; }
        #endregion Properties
    }
}
