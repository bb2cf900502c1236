using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;

namespace Evvovik.MediaEraser.ServerModule
{
   /// <summary>
   /// The erasers' lock calls in the form of the earlier lock manager (lock infos that carry the
   /// wanted level, acquisitions that report success), carried out through the request based
   /// <see cref="ILockManager"/>.
   /// </summary>
   internal static class LockManagerCompatibilityExtensions
   {
      /// <summary>
      /// A lock info of this participant asking for <paramref name="level"/> on the instance; it
      /// gets a new lock id.
      /// </summary>
      public static ILockInfo CreateLockInfo(this ILockManager lockManager, Guid instanceId, LockLevel level)
      {
         return lockManager.CreateLockInfo(Guid.NewGuid(), instanceId, level, GetLockType(level), null);
      }

      /// <summary>
      /// One lock info per instance and level, in the given order.
      /// </summary>
      public static IList<ILockInfo> CreateLockInfos(this ILockManager lockManager, IEnumerable<KeyValuePair<Guid, LockLevel>> instanceIdsAndLockLevels)
      {
         return instanceIdsAndLockLevels.Select(entry => lockManager.CreateLockInfo(entry.Key, entry.Value)).ToList();
      }

      /// <summary>
      /// Takes all the given locks together or none of them; false when another owner's lock
      /// stands against one of them.
      /// </summary>
      public static bool AcquireLocks(this ILockManager lockManager, IEnumerable<ILockInfo> locksToAcquire)
      {
         return lockManager.AcquireLocks(locksToAcquire, out _);
      }

      /// <summary>
      /// Takes all the given locks together or none of them; false when another owner's lock
      /// stands against one of them. <paramref name="heldLocks"/> are the locks (of all owners)
      /// held on those instances afterwards.
      /// </summary>
      public static bool AcquireLocks(this ILockManager lockManager, IEnumerable<ILockInfo> locksToAcquire, out IList<ILockInfo> heldLocks)
      {
         var lockInfos = locksToAcquire.ToList();
         var requests = lockInfos.Where(lockInfo => lockInfo.Level != LockLevel.None).Select(lockManager.CreateLockRequest).ToList();

         var isSuccessful = true;
         if (requests.Count > 0)
         {
            try
            {
               lockManager.AcquireLocks(requests);
            }
            catch (FaultException<LockRequestInvalidFault> exception) when (exception.Detail?.PropertyName == nameof(LockRequest.Level))
            {
               isSuccessful = false;
            }
         }

         var instanceIds = lockInfos.Select(lockInfo => lockInfo.InstanceId).Distinct().ToList();
         heldLocks = lockManager.TryGetHeldLocks(LockOwnerScope.All, instanceIds) ?? new List<ILockInfo>();
         return isSuccessful;
      }

      /// <summary>
      /// Lowers this participant's locks on the instances of the given lock infos to the level
      /// each names: every own lock above that level is given back (level None gives back all).
      /// </summary>
      public static void ReleaseLocks(this ILockManager lockManager, IEnumerable<ILockInfo> locksToRelease)
      {
         var targetLevels = locksToRelease
            .GroupBy(lockInfo => lockInfo.InstanceId)
            .ToDictionary(group => group.Key, group => group.Min(lockInfo => lockInfo.Level));
         if (targetLevels.Count == 0)
         {
            return;
         }

         var requests = (lockManager.TryGetHeldLocks(LockOwnerScope.Own, targetLevels.Keys) ?? new List<ILockInfo>())
            .Where(lockInfo => targetLevels.TryGetValue(lockInfo.InstanceId, out var targetLevel) && lockInfo.Level > targetLevel)
            .Select(lockManager.CreateLockRequest)
            .ToList();

         if (requests.Count > 0)
         {
            lockManager.ReleaseLocks(requests);
         }
      }

      /// <summary>
      /// True if <paramref name="heldLock"/> is this participant's lock on the requested (non-empty)
      /// instance at the requested level or higher.
      /// </summary>
      public static bool IsAcquisitionSuccessful(this ILockManager lockManager, ILockInfo requestedLock, ILockInfo heldLock)
      {
         return requestedLock != null &&
                heldLock != null &&
                heldLock.Owner == lockManager.Name &&
                heldLock.Level >= requestedLock.Level &&
                heldLock.InstanceId == requestedLock.InstanceId &&
                heldLock.InstanceId != Guid.Empty;
      }

      private static LockType GetLockType(LockLevel level)
      {
         switch (level)
         {
            case LockLevel.None:
               return LockType.None;
            case LockLevel.Read:
               return LockType.Read;
            default:
               return LockType.Write;
         }
      }
   }
}
