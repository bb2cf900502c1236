using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Holds the result of an attempt to get a read access to an image data object and all of its locked descendants.
    /// </summary>
    internal class AggregatedMediaLocks
    {
        /// <summary>
        /// This is the failure result: Success is false, the guid is empty, and all collections are
        /// empty rather than null, so callers can enumerate them without checks.
        /// </summary>
        public AggregatedMediaLocks()
        {
            Success = false;
            OriginalMediaGuid = Guid.Empty;
            LockedMediaGuids = Enumerable.Empty<Guid>();
            AcquiredLocks = Enumerable.Empty<Guid>();
            // An empty previously-held list means a release reduces nothing and only drops the
            // newly acquired locks.
            PreviouslyHeldLocks = Enumerable.Empty<ILockInfo>();
        }

        /// <summary>
        /// Result object for a LockImage call.
        /// </summary>
        /// <param name="originalMediaGuid">Media guid of the object on which LockImage was called to obtain the result value.</param>
        /// <param name="lockedMediaGuids">ImageData objects which got new locks.</param>
        /// <param name="acquiredLocks">New locks which were acquired during processing this object.</param>
        /// <param name="previouslyHeldLocks">Locks which were already held by this client when LockImageTree was called.</param>
        public AggregatedMediaLocks(Guid originalMediaGuid, IEnumerable<Guid> lockedMediaGuids,
            IEnumerable<Guid> acquiredLocks, IEnumerable<ILockInfo> previouslyHeldLocks)
        {
            // This constructor always marks success; it is used only when all requested locks were
            // obtained.
            Success = true;
            OriginalMediaGuid = originalMediaGuid;
            // The sequences are kept as passed in, without copying, so a lazy sequence is
            // enumerated again on every read.
            LockedMediaGuids = lockedMediaGuids;
            AcquiredLocks = acquiredLocks;
            // These locks were already held before the call, so releasing must step them back down
            // to their earlier level rather than drop them.
            PreviouslyHeldLocks = previouslyHeldLocks;
        }

        /// <summary>
        /// Indicates whether the requested operation was successful.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Gets the media guid.
        /// </summary>
        public Guid OriginalMediaGuid { get; }

        /// <summary>
        /// Gets the guids of the media objects which got a new lock, including the original media object.
        /// </summary>
        public IEnumerable<Guid> LockedMediaGuids { get; }

        /// <summary>
        /// Gets the locks which were newly acquired during processing this media tree.
        /// </summary>
        public IEnumerable<Guid> AcquiredLocks { get; }

        /// <summary>
        /// Gets the locks which were already held by this client when LockImageTree was called.
        /// </summary>
        public IEnumerable<ILockInfo> PreviouslyHeldLocks { get; }
    }
}
