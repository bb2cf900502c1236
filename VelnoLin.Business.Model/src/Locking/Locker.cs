using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;

namespace VelnoLin.Business.Model.Locking
{
    /// <summary>
    /// The business-level access to the read/write locks of this station: acquires, escalates, reduces and
    /// releases the locks through the station's <see cref="ILockManager"/> (the client of the lock service), and
    /// turns a lock held by another owner into a <see cref="LockException"/> that names the blocking locks.
    /// </summary>
    public class Locker : ILocker
    {
        private readonly ILockManager _lockManager;

        public Locker(ILockManager lockManager)
        {
            _lockManager = lockManager ?? throw new ArgumentNullException(nameof(lockManager));
        }

        public ILockContainer Acquire(LockRequest lockRequest)
        {
            if (lockRequest == null) throw new ArgumentNullException(nameof(lockRequest));

            return Acquire(new[] { lockRequest });
        }

        public ILockContainer Acquire(IEnumerable<LockRequest> lockRequests)
        {
            if (lockRequests == null) throw new ArgumentNullException(nameof(lockRequests));

            var requests = lockRequests.Where(request => request != null).ToList();
            AcquireLocks(requests);
            return new LockContainer(_lockManager, requests);
        }

        public Task<ILockContainer> AcquireAsync(LockRequest lockRequest)
        {
            if (lockRequest == null) throw new ArgumentNullException(nameof(lockRequest));

            return Task.Run(() => Acquire(lockRequest));
        }

        /// <summary>
        /// Follows the rule of the lock service: read locks of several owners stand together, any higher
        /// level excludes every lock of another owner.
        /// </summary>
        public bool CanAcquire(Guid guid, LockLevel lockLevel)
        {
            if (lockLevel == LockLevel.None)
            {
                return true;
            }

            return !GetHeldLocks(new[] { guid }, LockOwnerScope.Others)
                .Any(lockInfo => lockInfo.InstanceId == guid && !AreCompatible(lockLevel, lockInfo.Level));
        }

        public IEnumerable<ILockInfo> GetHeldLocks(IEnumerable<Guid> guids, LockOwnerScope lockOwnerScope = LockOwnerScope.All)
        {
            var filter = (guids ?? Enumerable.Empty<Guid>()).ToList();
            return _lockManager.TryGetHeldLocks(lockOwnerScope, filter) ?? new List<ILockInfo>();
        }

        public (bool IsWriteLocked, ILockInfo WriteLockInfo) IsMediumWriteLocked(Guid mediumGuid)
        {
            var writeLock = GetHeldLocks(new[] { mediumGuid }, LockOwnerScope.Others)
                .FirstOrDefault(lockInfo => lockInfo.InstanceId == mediumGuid && lockInfo.Level >= LockLevel.Write);
            return (writeLock != null, writeLock);
        }

        /// <summary>
        /// A lock already held here at the requested level or higher is left as it is; for any other a new lock
        /// at the requested level is taken beside the lower one held, all together or none.
        /// </summary>
        public void AcquireOrEscalateLocks(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap)
        {
            var levels = ToLevelMap(guidLockLevelMap);
            var ownLocks = GetHeldLocks(levels.Keys, LockOwnerScope.Own).ToList();

            var requests = levels
                .Where(entry => entry.Value != LockLevel.None)
                .Where(entry => !ownLocks.Any(lockInfo => lockInfo.InstanceId == entry.Key && lockInfo.Level >= entry.Value))
                .Select(entry => CreateRequest(entry.Key, entry.Value))
                .ToList();

            AcquireLocks(requests);
        }

        public IList<Guid> ConditionallyAcquireOrEscalateLocks(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap, out IList<ILockInfo> previouslyHeldLocks)
        {
            var levels = ToLevelMap(guidLockLevelMap);
            if (!_lockManager.ConditionallyAcquireOrEscalateLocks(levels, out var acquiredLocks, out previouslyHeldLocks))
            {
                throw CreateLockException(levels.Where(entry => entry.Value != LockLevel.None)
                    .Select(entry => CreateRequest(entry.Key, entry.Value)).ToList(), null);
            }

            return acquiredLocks;
        }

        /// <summary>
        /// For each object the locks held here above the given level are released; when no lock at the given
        /// level would remain, one at that level is taken first, so the object does not stand unlocked meanwhile.
        /// </summary>
        public void ReduceOrReleaseLocks(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap)
        {
            var levels = ToLevelMap(guidLockLevelMap, keepLowest: true);
            var ownLocks = GetHeldLocks(levels.Keys, LockOwnerScope.Own).ToList();

            var toAcquire = new List<LockRequest>();
            var toRelease = new List<LockRequest>();
            foreach (var entry in levels)
            {
                var held = ownLocks.Where(lockInfo => lockInfo.InstanceId == entry.Key).ToList();
                var above = held.Where(lockInfo => lockInfo.Level > entry.Value).ToList();
                if (above.Count == 0)
                {
                    continue;
                }

                toRelease.AddRange(above.Select(_lockManager.CreateLockRequest));
                if (entry.Value != LockLevel.None && held.All(lockInfo => lockInfo.Level != entry.Value))
                {
                    toAcquire.Add(CreateRequest(entry.Key, entry.Value, above.Select(lockInfo => lockInfo.PatientGuid).FirstOrDefault(guid => guid.HasValue)));
                }
            }

            // A lower level than one held here conflicts with no lock of another owner.
            AcquireLocks(toAcquire);
            if (toRelease.Count > 0)
            {
                _lockManager.ReleaseLocks(toRelease);
            }
        }

        public void ReduceOrReleaseLocks(IList<Guid> guids, IList<ILockInfo> previouslyHeldLocks)
        {
            _lockManager.ReduceOrReleaseLocks(guids, previouslyHeldLocks);
        }

        private void AcquireLocks(IList<LockRequest> requests)
        {
            if (requests.Count == 0)
            {
                return;
            }

            try
            {
                _lockManager.AcquireLocks(requests);
            }
            catch (FaultException<LockRequestInvalidFault> exception) when (exception.Detail?.PropertyName == nameof(LockRequest.Level))
            {
                throw CreateLockException(requests, exception);
            }
        }

        /// <summary>
        /// The exception for requests refused because of locks of other owners; it names those locks.
        /// </summary>
        private LockException CreateLockException(IList<LockRequest> requests, Exception innerException)
        {
            var guids = requests.Select(request => request.InstanceId).Distinct().ToList();
            List<ILockInfo> blockingLocks;
            try
            {
                // The service refused because of locks this station may not have been told of yet.
                Task.Run(() => _lockManager.UpdateHeldLocksAsync(CancellationToken.None)).GetAwaiter().GetResult();
                blockingLocks = GetHeldLocks(guids, LockOwnerScope.Others)
                    .Where(lockInfo => requests.Any(request => request.InstanceId == lockInfo.InstanceId && !AreCompatible(request.Level, lockInfo.Level)))
                    .ToList();
            }
            catch (Exception)
            {
                // The refusal stands even when the blocking locks cannot be read.
                blockingLocks = new List<ILockInfo>();
            }

            var validationState = blockingLocks.Any(lockInfo => lockInfo.Level >= LockLevel.Write)
                ? LockerValidationState.WriteLocked
                : LockerValidationState.Locked;
            var blockingLockInfos = blockingLocks
                .Select(lockInfo => new BlockingLockInfo(lockInfo.InstanceId, lockInfo.Owner, lockInfo.Level))
                .ToList();
            var message = innerException?.Message ?? "The requested locks are held by other owners.";

            return new LockException(message, validationState, blockingLockInfos);
        }

        private static bool AreCompatible(LockLevel requestedLevel, LockLevel heldLevel)
        {
            return requestedLevel == LockLevel.None ||
                   heldLevel == LockLevel.None ||
                   (requestedLevel == LockLevel.Read && heldLevel == LockLevel.Read);
        }

        /// <summary>
        /// One level per object: the highest requested (or, for reductions, the lowest).
        /// </summary>
        private static Dictionary<Guid, LockLevel> ToLevelMap(IEnumerable<KeyValuePair<Guid, LockLevel>> guidLockLevelMap, bool keepLowest = false)
        {
            if (guidLockLevelMap == null) throw new ArgumentNullException(nameof(guidLockLevelMap));

            return guidLockLevelMap
                .GroupBy(entry => entry.Key)
                .ToDictionary(group => group.Key, group => keepLowest ? group.Min(entry => entry.Value) : group.Max(entry => entry.Value));
        }

        private static LockRequest CreateRequest(Guid guid, LockLevel level, Guid? patientGuid = null)
        {
            return new LockRequest(guid, level, level == LockLevel.Read ? LockType.Read : LockType.Write, patientGuid);
        }

        /// <summary>
        /// The locks acquired by one call; disposing it releases them (once).
        /// </summary>
        private sealed class LockContainer : ILockContainer
        {
            private readonly ILockManager _lockManager;
            private IList<LockRequest> _requests;

            public LockContainer(ILockManager lockManager, IList<LockRequest> requests)
            {
                _lockManager = lockManager;
                _requests = requests;
            }

            public void Dispose()
            {
                var requests = System.Threading.Interlocked.Exchange(ref _requests, null);
                if (requests != null && requests.Count > 0 && !_lockManager.IsDisposed)
                {
                    _lockManager.ReleaseLocks(requests);
                }
            }
        }
    }
}
