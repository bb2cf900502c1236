using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Common
{
    public static class LockInfoExtensions
    {
        /// <summary>
        /// The request that stands for the given lock (same id), e.g. to release it.
        /// </summary>
        public static LockRequest ToLockRequest(this ILockInfo lockInfo)
        {
            return new LockRequest(lockInfo.Id, lockInfo.InstanceId, lockInfo.Level, lockInfo.LockType, lockInfo.PatientGuid);
        }
    }
}
