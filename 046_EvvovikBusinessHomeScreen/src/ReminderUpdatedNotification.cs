/*
 * Serializable message carrying the client id of the sender that saved reminder changes.
 */
using System;

namespace Evvovik.Business.HomeScreen
{
    [Serializable]
    public class ReminderUpdatedNotification
    {
        public ReminderUpdatedNotification(Guid clientGuid)
        {
            ClientGuid = clientGuid;
        }

        public Guid ClientGuid { get; }
    }
}
