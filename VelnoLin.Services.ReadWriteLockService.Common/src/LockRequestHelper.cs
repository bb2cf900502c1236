using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Services.ReadWriteLockService.Common
{
    /// <summary>
    /// Text forms of lock requests and lock infos for the log.
    /// </summary>
    public static class LockRequestHelper
    {
        public static string Dump(LockRequest lockRequest)
        {
            return lockRequest == null ? "<null>" : lockRequest.ToString();
        }

        public static string Dump(IEnumerable<LockRequest> lockRequests, string prefix)
        {
            return prefix + (lockRequests == null ? "<null>" : string.Join(" | ", lockRequests.Select(Dump)));
        }

        public static string Dump(IEnumerable<ILockInfo> lockInfos, string prefix)
        {
            return prefix + (lockInfos == null ? "<null>" : string.Join(" | ", lockInfos.Select(lockInfo => lockInfo == null ? "<null>" : lockInfo.ToString())));
        }
    }
}
