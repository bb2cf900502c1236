using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools;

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

        /// <summary>
        /// As <see cref="CreateLockFailedMessage(LockerValidationState, Guid, IEnumerable{BlockingLockInfo})"/>
        /// for the object; a null object names all given locks.
        /// </summary>
        public static string CreateLockFailedMessage(LockerValidationState validationState, IIdentifyable identifiable, IEnumerable<BlockingLockInfo> blockingLockInfos)
        {
            return identifiable == null
                ? CreateLockFailedMessage(validationState, blockingLockInfos)
                : CreateLockFailedMessage(validationState, identifiable.Guid, blockingLockInfos);
        }

        /// <summary>
        /// As <see cref="CreateLockFailedMessage(LockerValidationState, Guid, IEnumerable{BlockingLockInfo})"/>
        /// for several objects: only the locks on them are named when there are any, otherwise all given locks.
        /// </summary>
        public static string CreateLockFailedMessage(LockerValidationState validationState, IEnumerable<IIdentifyable> identifiables, IEnumerable<BlockingLockInfo> blockingLockInfos)
        {
            var guids = new HashSet<Guid>((identifiables ?? Enumerable.Empty<IIdentifyable>()).Where(item => item != null).Select(item => item.Guid));
            var infos = (blockingLockInfos ?? Enumerable.Empty<BlockingLockInfo>()).Where(info => info != null).ToList();
            var onInstances = infos.Where(info => guids.Contains(info.InstanceId)).ToList();
            return CreateLockFailedMessage(validationState, onInstances.Count > 0 ? onInstances : infos);
        }

        /// <summary>
        /// Splits a lock owner name formatted as "user::=machine::=application" into its parts. A name
        /// that is not formatted so (such as the default name of a lock participant) gives null for all
        /// parts, so callers show the name as it is.
        /// </summary>
        public static void ParseFormattedName(string formattedName, out string userName, out string machineName, out string applicationName)
        {
            userName = null;
            machineName = null;
            applicationName = null;

            var parts = (formattedName ?? string.Empty).Split(new[] { OwnerNameSeparator }, StringSplitOptions.None);
            if (parts.Length != 3)
            {
                return;
            }

            userName = parts[0].Trim();
            machineName = parts[1].Trim();
            applicationName = parts[2].Trim();
        }

        private const string OwnerNameSeparator = "::=";
    }
}
