/*
 * Bundles per-drive health states with a RAM health state for the SystemHealth context, stamped
 * with local time when built. All health data is assigned afterward through the public setters.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.SystemHealth
{
    [Serializable]
    [NotificationContextClass(NotificationContext.SystemHealth)]
    public class SystemHealthNotification : INotification
    {
        /// <summary>
        /// This stays null until a caller assigns a list, and it holds the caller's own list
        /// object, so later changes to that list show up here.
        /// </summary>
        private List<PartitionInfo> partitions;
        private SystemHealthState ramState;
        private DateTime? creationtimestamp;


        public SystemHealthNotification()
        {
            CreationTimeStamp = DateTime.Now;
        }

        public List<PartitionInfo> Partitions { 
            get => this.partitions;
            set => this.partitions = value; }
        public SystemHealthState RamState { 
            get => this.ramState;
            set => this.ramState = value; }
        public int Version => 1;

        public DateTime? CreationTimeStamp {
            get => this.creationtimestamp;
            set => this.creationtimestamp = value; }
    }
}
