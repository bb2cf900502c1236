using System;

namespace VelnoLin.Services.Notifications.Contract.Internal
{
    /// <summary>
    /// The state of a <see cref="NotificationScope"/> as it is carried across an execution context
    /// transfer.
    /// </summary>
    public class NotificationScopeTransferDto
    {
        public NotificationScopeSelection ScopeSelection { get; set; }

        public Guid? TrackingGuid { get; set; }

        /// <summary>
        /// Full names of the notification types the scope applies to; empty for all types.
        /// </summary>
        public string[] RelatedNotificationTypes { get; set; } = Array.Empty<string>();
    }
}
