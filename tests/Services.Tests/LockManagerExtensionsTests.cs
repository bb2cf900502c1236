using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The all-or-nothing acquisition and its undoing (010's LockManagerExtensions, used by the
    /// computed-image attach of 051) against the in-process lock service (038) and clients (083).
    /// </summary>
    public class LockManagerExtensionsTests
    {
        /// <summary>
        /// Sorted, so the order in which locks were granted does not matter to the comparisons.
        /// </summary>
        private static LockLevel[] OwnLevels(ILockManager manager, Guid instance)
            => manager.TryGetHeldLocks(LockOwnerScope.Own, new[] { instance }).Select(lockInfo => lockInfo.Level).OrderBy(level => level).ToArray();

        [Fact]
        public void EscalatesOwnLocksAndTakesNewOnes_ReduceGivesBackOnlyWhatTheCallTook()
        {
            using (var service = new LockService("LockServiceUnderTest", 0, null))
            using (var station = ReadWriteLockTests.CreateManager(service, "station"))
            {
                var scan = Guid.NewGuid();
                var image = Guid.NewGuid();
                var alreadyWritten = Guid.NewGuid();
                // scan is held at Read and must be escalated. alreadyWritten is held at Write,
                // which already meets the request.
                station.AcquireLock(new LockRequest(scan, LockLevel.Read, LockType.Read));
                station.AcquireLock(new LockRequest(alreadyWritten, LockLevel.Write, LockType.Write));

                var map = new Dictionary<Guid, LockLevel> { [scan] = LockLevel.Write, [image] = LockLevel.Write, [alreadyWritten] = LockLevel.Write };
                // acquired lists the instances where a lock was taken or raised. previouslyHeld
                // keeps the locks they had before, so they can be restored.
                Assert.True(station.ConditionallyAcquireOrEscalateLocks(map, out var acquired, out var previouslyHeld));

                // The lock held at the level already is left alone.
                Assert.Equal(new[] { scan, image }.OrderBy(guid => guid), acquired.OrderBy(guid => guid));
                Assert.Equal(LockLevel.Read, previouslyHeld.Single().Level);
                // Contains, not Equal: the escalated instance may hold more than one lock at once,
                // and only the Write level is required.
                Assert.Contains(LockLevel.Write, OwnLevels(station, scan));
                Assert.Equal(new[] { LockLevel.Write }, OwnLevels(station, image));

                // Gives back only what the call took. scan returns to Read, image is released, and
                // alreadyWritten keeps its Write lock.
                station.ReduceOrReleaseLocks(acquired, previouslyHeld);

                Assert.Equal(new[] { LockLevel.Read }, OwnLevels(station, scan));
                Assert.Empty(OwnLevels(station, image));
                Assert.Equal(new[] { LockLevel.Write }, OwnLevels(station, alreadyWritten));
            }
        }

        [Fact]
        public void TakesNothingWhenAnotherOwnersLockStandsAgainstOne()
        {
            using (var service = new LockService("LockServiceUnderTest", 0, null))
            using (var station = ReadWriteLockTests.CreateManager(service, "station"))
            using (var other = ReadWriteLockTests.CreateManager(service, "other"))
            {
                var free = Guid.NewGuid();
                var readByOther = Guid.NewGuid();
                other.AcquireLock(new LockRequest(readByOther, LockLevel.Read, LockType.Read));

                var map = new Dictionary<Guid, LockLevel> { [free] = LockLevel.Write, [readByOther] = LockLevel.Write };
                // One conflicting instance fails the whole map. Nothing is taken, not even the
                // free instance.
                Assert.False(station.ConditionallyAcquireOrEscalateLocks(map, out var acquired, out var previouslyHeld));

                Assert.Empty(acquired);
                Assert.Empty(previouslyHeld);
                Assert.Empty(OwnLevels(station, free));
                // The other owner's lock is left as it was.
                Assert.Equal(new[] { LockLevel.Read }, OwnLevels(other, readByOther));

                // A read lock beside the other reader is granted.
                Assert.True(station.ConditionallyAcquireOrEscalateLocks(new Dictionary<Guid, LockLevel> { [readByOther] = LockLevel.Read }, out acquired, out previouslyHeld));
                // The earlier failed attempt left nothing behind that blocks this request.
                Assert.Equal(new[] { readByOther }, acquired);
            }
        }
    }
}
