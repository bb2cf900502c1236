using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// The outcome of checking whether the locks an operation needs can be had.
    /// </summary>
    public enum LockerValidationState
    {
        Success,
        Locked,
        WriteLocked,
        MediumWriteLocked
    }

    /// <summary>
    /// Thrown when a needed lock cannot be acquired; names the locks that block it.
    /// </summary>
    [Serializable]
    public class LockException : Exception
    {
        private static readonly IReadOnlyList<BlockingLockInfo> NoBlockingLockInfos = new BlockingLockInfo[0];

        public LockException()
            : this(null)
        {
        }

        public LockException(string message)
            : this(message, LockerValidationState.Locked, null)
        {
        }

        public LockException(string message, Exception innerException)
            : base(message, innerException)
        {
            LockerValidationState = LockerValidationState.Locked;
            BlockingLockInfos = NoBlockingLockInfos;
        }

        public LockException(string message, LockerValidationState lockerValidationState, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
            : base(message)
        {
            LockerValidationState = lockerValidationState;
            BlockingLockInfos = blockingLockInfos ?? NoBlockingLockInfos;
        }

        public LockerValidationState LockerValidationState { get; }

        /// <summary>
        /// The locks of other owners that prevented the acquisition; never null.
        /// </summary>
        public IReadOnlyList<BlockingLockInfo> BlockingLockInfos { get; }
    }
}
