using System;
using System.Collections.Generic;
using VelnoLin.Data.Notifications.Dto.V1.Locks;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Common
{
    /// <summary>
    /// Converts between lock requests, lock infos and the lock infos of lock notifications.
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// The lock infos the given owner holds once the requests are granted.
        /// </summary>
        public static IList<ILockInfo> ToLockInfoEnumerable(string owner, IEnumerable<LockRequest> lockRequests)
        {
            return LockLogic.CreateLockInfos(owner, lockRequests);
        }

        /// <summary>
        /// The lock info a lock notification reports.
        /// </summary>
        public static ILockInfo ToLockInfo(NotificationLockInfo lockInfo)
        {
            return LockLogic.CreateLockInfo(lockInfo.Owner, lockInfo.Id, lockInfo.InstanceId, ToLockLevel(lockInfo.Level), ToLockType(lockInfo.LockType), lockInfo.PatientGuid);
        }

        /// <summary>
        /// The lock info a lock notification reports for the given lock, taken (<see cref="LockInfoAction.Add"/>) or
        /// given up (<see cref="LockInfoAction.Remove"/>).
        /// </summary>
        public static NotificationLockInfo ToNotificationLockInfo(ILockInfo lockInfo, LockInfoAction action)
        {
            return new NotificationLockInfo
            {
                Owner = lockInfo.Owner,
                Id = lockInfo.Id,
                InstanceId = lockInfo.InstanceId,
                Level = ToNotificationLockLevel(lockInfo.Level),
                LockType = Enum.TryParse(lockInfo.LockType.ToString(), out NotificationLockType lockType) ? lockType : NotificationLockType.None,
                PatientGuid = lockInfo.PatientGuid,
                Action = action
            };
        }

        private static NotificationLockLevel ToNotificationLockLevel(LockLevel level)
        {
            switch (level)
            {
                case LockLevel.Read:
                    return NotificationLockLevel.Read;
                case LockLevel.Write:
                    return NotificationLockLevel.Write;
                case LockLevel.ReadWrite:
                    return NotificationLockLevel.Exclusive;
                default:
                    return NotificationLockLevel.None;
            }
        }

        private static LockLevel ToLockLevel(NotificationLockLevel level)
        {
            switch (level)
            {
                case NotificationLockLevel.Read:
                    return LockLevel.Read;
                case NotificationLockLevel.Write:
                    return LockLevel.Write;
                case NotificationLockLevel.Exclusive:
                    return LockLevel.ReadWrite;
                default:
                    return LockLevel.None;
            }
        }

        private static LockType ToLockType(NotificationLockType lockType)
        {
            // The kinds are matched by name; kinds the lock contracts do not know become None.
            return Enum.TryParse(lockType.ToString(), out LockType result) ? result : LockType.None;
        }
    }
}
