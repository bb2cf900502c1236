using System;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// A lock held (or asked for) by an owner on an instance.
    /// </summary>
    public interface ILockInfo
    {
        /// <summary>Identifies this lock, as given by the request that created it.</summary>
        Guid Id { get; }

        /// <summary>The participant holding the lock; empty when it is held by nobody.</summary>
        string Owner { get; }

        /// <summary>The locked object.</summary>
        Guid InstanceId { get; }

        LockLevel Level { get; }

        LockType LockType { get; }

        /// <summary>The patient the locked object belongs to, if known.</summary>
        Guid? PatientGuid { get; }
    }
}
