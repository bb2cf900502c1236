using System;
using System.Collections.Generic;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// The locks that changed (acquired, escalated, reduced or released) on this station.
    /// </summary>
    public class LockInfosChangedEventArgs : EventArgs
    {
        public LockInfosChangedEventArgs(IReadOnlyList<ILockInfo> lockInfos)
        {
            LockInfos = lockInfos ?? Array.Empty<ILockInfo>();
        }

        /// <summary>The changed locks; empty when the change is not itemized.</summary>
        public IReadOnlyList<ILockInfo> LockInfos { get; }
    }

    /// <summary>
    /// Published when the locks held on this station change, so views re-evaluate which items are
    /// read-only.
    /// </summary>
    public class LockInfosChangedEvent : OwsCompositePresentationEvent<LockInfosChangedEventArgs>
    {
    }
}
