using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Common
{
    /// <summary>
    /// Lock helpers shared by the lock clients: creating lock infos and filtering held locks.
    /// </summary>
    public static class LockLogic
    {
        /// <summary>
        /// The name used in messages for participants without a name.
        /// </summary>
        public const string DefaultUnknownName = "<Unknown>";

        public static string GetNameOrDefault(string name)
        {
            return !string.IsNullOrWhiteSpace(name) ? name : DefaultUnknownName;
        }

        /// <summary>
        /// Creates a lock info; a blank owner becomes an empty string (held by nobody).
        /// </summary>
        public static ILockInfo CreateLockInfo(string owner, Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid)
        {
            return new LockInfo
            {
                Owner = string.IsNullOrWhiteSpace(owner) ? string.Empty : owner,
                Id = id,
                InstanceId = instanceId,
                Level = level,
                LockType = lockType,
                PatientGuid = patientGuid
            };
        }

        /// <summary>
        /// Creates one lock info for the given owner per request, in request order; null requests
        /// are skipped and a null sequence gives an empty list.
        /// </summary>
        public static IList<ILockInfo> CreateLockInfos(string owner, IEnumerable<LockRequest> lockRequests)
        {
            if (lockRequests == null)
            {
                return new List<ILockInfo>();
            }

            return lockRequests
                .Where(request => request != null)
                .Select(request => CreateLockInfo(owner, request.Id, request.InstanceId, request.Level, request.LockType, request.PatientGuid))
                .ToList();
        }

        /// <summary>
        /// Keeps the locks whose instance is in the filter; a null filter keeps all. A null lock
        /// list stays null.
        /// </summary>
        public static IList<ILockInfo> TryApplyLockFilter(IEnumerable<Guid> lockFilter, IList<ILockInfo> locks)
        {
            if (locks == null || lockFilter == null)
            {
                return locks;
            }

            var instanceIds = new HashSet<Guid>(lockFilter);
            return locks.Where(lockInfo => instanceIds.Contains(lockInfo.InstanceId)).ToList();
        }

        /// <summary>
        /// Keeps the locks of the given owner scope, seen from the requester; a patient, when
        /// given, further restricts them to that patient's locks. A null lock sequence stays null.
        /// </summary>
        public static IList<ILockInfo> TryApplyScopeFilter(string requester, LockOwnerScope scope, IEnumerable<ILockInfo> locks, Guid? patientGuid)
        {
            if (locks == null)
            {
                return null;
            }

            IEnumerable<ILockInfo> result;
            switch (scope)
            {
                case LockOwnerScope.All:
                    result = locks;
                    break;
                case LockOwnerScope.Own:
                    result = locks.Where(lockInfo => lockInfo.Owner == requester);
                    break;
                case LockOwnerScope.Others:
                case LockOwnerScope.Patient:
                    result = locks.Where(lockInfo => lockInfo.Owner != requester);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scope), $"The given owner scope '{scope}' is unknown and invalid.");
            }

            if (patientGuid.HasValue)
            {
                result = result.Where(lockInfo => lockInfo.PatientGuid == patientGuid);
            }

            return result.ToList();
        }
    }
}
