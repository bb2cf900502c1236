/*
 * A Reliable-context notification that holds the sender's machine name and its creation time. The
 * constructor stamps local time, and the sender name stays null until a caller sets it.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.SystemHealth
{
    [Serializable]
    [NotificationContextClass(NotificationContext.Reliable)]
    public class PingNotification : INotification
    {
        private DateTime? creationtimestamp;
        private string machinenameSender;


        public PingNotification()
        {
            // This goes through the public setter, so a caller can still overwrite or clear the
            // stamp later.
            CreationTimeStamp = DateTime.Now;
        }

        public int Version => 1;

        public DateTime? CreationTimeStamp { 
            get => this.creationtimestamp;
            set => this.creationtimestamp = value; }

        public string MachineNameSender { 
            get => this.machinenameSender;
            set => this.machinenameSender = value; }
    }
}
