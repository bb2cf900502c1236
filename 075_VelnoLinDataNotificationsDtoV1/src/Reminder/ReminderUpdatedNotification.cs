/*
 * Carries only a client id and a timestamp, both publicly settable, for the User notification
 * context. No constructor sets them, so a new instance holds default values until a caller assigns
 * them.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Reminder
{
    [Serializable]
    [NotificationContextClass(NotificationContext.User)]
    public class ReminderUpdatedNotification : INotification
    {
        private Guid clientGuid;
        private DateTime? creationtimestamp;


        public Guid ClientGuid { 
            get => this.clientGuid;
            set => this.clientGuid = value; }
        public int Version => 1;

        public DateTime? CreationTimeStamp { 
            get => this.creationtimestamp;
            set => this.creationtimestamp = value; }
    }
}
