using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    public static class LockManagerExtensions
    {
        /// <summary>
        /// Takes the locks of <paramref name="guidLockLevelMap"/> all together or none: an
        /// instance this participant already holds at the level (or higher) is left as it is, any
        /// other gets a new lock, which escalates a lower one held before. Returns false, having
        /// taken nothing, when another owner's lock stands against one of them.
        /// </summary>
        /// <param name="acquiredLocks">The instances that got a new lock.</param>
        /// <param name="previouslyHeldLocks">This participant's locks on those instances from before the call.</param>
        public static bool ConditionallyAcquireOrEscalateLocks(this ILockManager lockManager, IDictionary<Guid, LockLevel> guidLockLevelMap,
            out IList<Guid> acquiredLocks, out IList<ILockInfo> previouslyHeldLocks)
        {
            acquiredLocks = new List<Guid>();
            previouslyHeldLocks = new List<ILockInfo>();

            var ownLocks = lockManager.TryGetHeldLocks(LockOwnerScope.Own, guidLockLevelMap.Keys) ?? new List<ILockInfo>();

            var requests = guidLockLevelMap
                .Where(entry => entry.Value != LockLevel.None)
                .Where(entry => !ownLocks.Any(lockInfo => lockInfo.InstanceId == entry.Key && lockInfo.Level >= entry.Value))
                .Select(entry => new LockRequest(entry.Key, entry.Value, entry.Value == LockLevel.Read ? LockType.Read : LockType.Write))
                .ToList();

            if (requests.Count == 0)
                return true;

            try
            {
                lockManager.AcquireLocks(requests);
            }
            catch (FaultException<LockRequestInvalidFault> exception) when (exception.Detail?.PropertyName == nameof(LockRequest.Level))
            {
                return false;
            }

            var requestedGuids = new HashSet<Guid>(requests.Select(request => request.InstanceId));
            acquiredLocks = requestedGuids.ToList();
            previouslyHeldLocks = ownLocks.Where(lockInfo => requestedGuids.Contains(lockInfo.InstanceId)).ToList();
            return true;
        }

        /// <summary>
        /// Undoes <see cref="ConditionallyAcquireOrEscalateLocks"/>: gives back this participant's
        /// locks on <paramref name="guids"/> except those it held before, so an escalated lock
        /// falls back to its earlier level and a new one is released.
        /// </summary>
        public static void ReduceOrReleaseLocks(this ILockManager lockManager, IList<Guid> guids, IList<ILockInfo> previouslyHeldLocks)
        {
            if (guids == null || guids.Count == 0)
                return;

            var keptLockIds = new HashSet<Guid>((previouslyHeldLocks ?? new List<ILockInfo>()).Select(lockInfo => lockInfo.Id));
            var locksToRelease = (lockManager.TryGetHeldLocks(LockOwnerScope.Own, guids) ?? new List<ILockInfo>())
                .Where(lockInfo => guids.Contains(lockInfo.InstanceId) && !keptLockIds.Contains(lockInfo.Id))
                .Select(lockManager.CreateLockRequest)
                .ToList();

            if (locksToRelease.Count > 0)
                lockManager.ReleaseLocks(locksToRelease);
        }
    }
}
