/*
 * Carries no data beyond Version 1 and a creation time; the constructor stamps local time, which
 * callers may later replace or set to null through the setter.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.User
{
    [Serializable]
    [NotificationContextClass(NotificationContext.User)]
    public class UserListChangedNotification : INotification
    {
        private DateTime? creationtimestamp;


        public UserListChangedNotification()
        {
            CreationTimeStamp = DateTime.Now;
        }

        public int Version => 1;

        public DateTime? CreationTimeStamp { 
            get => this.creationtimestamp;
            set => this.creationtimestamp = value; }
    }
}
