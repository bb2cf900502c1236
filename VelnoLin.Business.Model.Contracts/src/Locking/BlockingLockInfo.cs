using System;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// A lock held by another owner that blocks an acquisition.
    /// </summary>
    public class BlockingLockInfo
    {
        public BlockingLockInfo(Guid instanceId, string owner, LockLevel level)
        {
            InstanceId = instanceId;
            Owner = owner;
            Level = level;
        }

        /// <summary>
        /// The locked object.
        /// </summary>
        public Guid InstanceId { get; }

        /// <summary>
        /// The owner (client) holding the lock.
        /// </summary>
        public string Owner { get; }

        /// <summary>
        /// The name of the client holding the lock; the owner.
        /// </summary>
        public string ClientName => Owner;

        public LockLevel Level { get; }
    }
}
