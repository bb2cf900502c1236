using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Builds the user message shown when the locks an operation needs could not be had, naming
    /// the clients that hold the blocking locks.
    /// </summary>
    public static class LockerDefinitions
    {
        /// <summary>
        /// Message for a failed lock: what kind of lock blocks (from <paramref name="validationState"/>)
        /// and, when known, the distinct clients holding the blocking locks.
        /// </summary>
        public static string CreateLockFailedMessage(LockerValidationState validationState, IEnumerable<BlockingLockInfo> blockingLockInfos)
        {
            var owners = (blockingLockInfos ?? Enumerable.Empty<BlockingLockInfo>())
                .Where(info => info != null && !string.IsNullOrWhiteSpace(info.Owner))
                .Select(info => info.Owner.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            string message;
            switch (validationState)
            {
                case LockerValidationState.WriteLocked:
                    message = "The data is being edited on another workstation and cannot be changed now.";
                    break;
                case LockerValidationState.MediumWriteLocked:
                    message = "A medium is being edited on another workstation and cannot be changed now.";
                    break;
                default:
                    message = "The data is locked by another workstation and cannot be changed now.";
                    break;
            }

            return owners.Count == 0
                ? message
                : message + Environment.NewLine + "Locked by: " + string.Join(", ", owners);
        }

        /// <summary>
        /// As <see cref="CreateLockFailedMessage(LockerValidationState, IEnumerable{BlockingLockInfo})"/>
        /// for the object <paramref name="instanceId"/>: only the locks on that object are named when
        /// there are any, otherwise all given locks.
        /// </summary>
        public static string CreateLockFailedMessage(LockerValidationState validationState, Guid instanceId, IEnumerable<BlockingLockInfo> blockingLockInfos)
        {
            var infos = (blockingLockInfos ?? Enumerable.Empty<BlockingLockInfo>()).Where(info => info != null).ToList();
            var onInstance = infos.Where(info => info.InstanceId == instanceId).ToList();
            return CreateLockFailedMessage(validationState, onInstance.Count > 0 ? onInstance : infos);
        }
    }
}
