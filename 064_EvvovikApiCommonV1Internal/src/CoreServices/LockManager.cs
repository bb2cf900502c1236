using Evvovik.Api.Common.V1.CoreServices;
using OwsLockManager = VelnoLin.Services.ReadWriteLockService.Contracts.ILockManager;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// The first API version's lock manager: the second version's.
    /// </summary>
    internal class LockManager : V2.Internal.CoreServices.LockManager, ILockManager
    {
        public LockManager(OwsLockManager lockManager)
            : base(lockManager)
        {
        }
    }
}
