using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Locks
{
    /// <summary>
    /// Container for lock data
    /// </summary>
    [NotificationContextClass(NotificationContext.Theatre)]
    public class LockInfosChangedNotification : INotification
    {
        private IList<NotificationLockInfo> lockInfos;
        /// <summary>
        /// Readonly, with only a getter exposed, so the timestamp stays at the construction time
        /// and cannot be replaced, unlike the media notifications.
        /// </summary>
        private readonly DateTime? creationTimeStamp;

        /// <summary>
        /// Constructor 
        /// </summary>
        public LockInfosChangedNotification()
        {
            // set the creationTimeStamp here
            this.creationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// List of lock informations
        /// </summary>
        public IList<NotificationLockInfo> LockInfos { get => lockInfos; set => lockInfos = value; }

        /// <summary>
        /// Version number of the notification
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// Timestamp when the notification was created
        /// </summary>
        public DateTime? CreationTimeStamp => creationTimeStamp;

        /// <summary>
        /// Convert this <see cref="LockInfosChangedNotification"/> to a <see cref="String"/> for easy debugging.
        /// </summary>
        /// <returns>String describing this <see cref="LockInfosChangedNotification"/> instance.</returns>
        public override string ToString()
        {
            // LockInfos is never set by the constructor, so it stays null until assigned; this
            // check keeps ToString from throwing in that case.
            if (LockInfos == null)
                return string.Empty;

            // Each entry is formatted with its own ToString and joined with ", "; an empty list
            // gives an empty string, and a null entry throws NullReferenceException.
            return string.Join(", ", LockInfos.Select((lockInfo) => lockInfo.ToString()));
        }
    }
}
