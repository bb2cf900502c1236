using VelnoLin.Services.ReadWriteLockService.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Locking;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Status result class for operations regarding media locking.
    /// </summary>
    internal class AggregatedMediaLocks
    {
        /// <summary>
        /// The parameterless constructor leaves this false and all sequences empty and
        /// OriginalMediaGuid as Guid.Empty, so a failed result can be enumerated without null
        /// checks.
        /// </summary>
        private readonly bool _isSuccess;
        private readonly Guid _originalMediaGuid = Guid.Empty;
        private readonly IEnumerable<Guid> _lockedMediaGuids = Enumerable.Empty<Guid>();
        private readonly IEnumerable<Guid> _acquiredLocks = Enumerable.Empty<Guid>();
        private readonly IEnumerable<ILockInfo> _previouslyHeldLocks = Enumerable.Empty<ILockInfo>();

        public AggregatedMediaLocks()
        {
            _isSuccess = false;
        }

        /// <summary>
        /// Always marks success; the sequences are stored as given, not copied, and a null argument
        /// stays null.
        /// </summary>
        public AggregatedMediaLocks(Guid originalMediaGuid,
                                    IEnumerable<Guid> lockedMediaGuids,
                                    IEnumerable<Guid> acquiredLocks,
                                    IEnumerable<ILockInfo> previouslyHeldLocks)
        {
            _isSuccess = true;
            _originalMediaGuid = originalMediaGuid;
            _lockedMediaGuids = lockedMediaGuids;
            _acquiredLocks = acquiredLocks;
            _previouslyHeldLocks = previouslyHeldLocks;
        }

        /// <summary>
        /// Gets a value indicating a succeeded operation.
        /// </summary>
        /// <value>Result value</value>
        public bool Success
        {
            get { return _isSuccess; }
        }

        /// <summary>
        /// Gets the locked media guids.
        /// </summary>
        /// <value>Locked media guids.</value>
        public IEnumerable<Guid> LockedMediaGuids
        {
            get { return _lockedMediaGuids; }
        }

        /// <summary>
        /// Gets information about the originally locked media guid.
        /// </summary>
        /// <value>These information may differ from the media guids which are actually locked.</value>
        public Guid OriginalMediaGuid
        {
            get { return _originalMediaGuid; }
        }

        /// <summary>
        /// Gets the acquired locks media guids.
        /// </summary>
        /// <value>Acquired locks media guids.</value>
        public IEnumerable<Guid> AcquiredLocks
        {
            get { return _acquiredLocks; }
        }

        /// <summary>
        /// Gets the previously already held locks.
        /// </summary>
        /// <value>Lock infos</value>
        public IEnumerable<ILockInfo> PreviouslyHeldLocks
        {
            get { return _previouslyHeldLocks; }
        }
    }
}
