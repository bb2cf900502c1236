using System;

namespace VelnoLin.Data.Notifications.Dto.Legacy
{
    /// <summary>
    /// Server notification indicating that a reminder is updated
    /// </summary>
    [Serializable()]
    public class ReminderUpdatedNotification
    {
        /// <summary>
        /// Backing field for ClientGuid; a [Serializable] class's binary serialization stores
        /// fields, so renaming this changes the stored form.
        /// </summary>
        private Guid _clientGuid;
        /// <summary>
        /// Create the notification
        /// </summary>
        /// <param name="clientGuid">Client to notify</param>
        public ReminderUpdatedNotification(Guid clientGuid)
        {
            // Stored as given; Guid.Empty is not rejected.
            ClientGuid = clientGuid;
        }
        /// <summary>
        /// Client to notify
        /// </summary>
        public Guid ClientGuid { get => _clientGuid; set => _clientGuid = value; }
    }
}
