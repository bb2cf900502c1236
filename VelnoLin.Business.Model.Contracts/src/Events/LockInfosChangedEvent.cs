using System;
using System.Collections.Generic;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// A change of the locks (acquired, escalated, reduced or released) known on this station.
    /// </summary>
    public class LockInfosChangedEventArgs : EventArgs
    {
        public LockInfosChangedEventArgs(IReadOnlyList<ILockInfo> lockInfos)
        {
            LockInfos = lockInfos ?? Array.Empty<ILockInfo>();
        }

        /// <summary>The locks the station knows after the change (its own and other stations').</summary>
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
