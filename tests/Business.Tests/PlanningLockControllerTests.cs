using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Evvovik.Api.Planning.V5.Internal.MediaManagement;
using ObjectLockedException = Evvovik.Api.Planning.V5.Runtime.Media.ObjectLockedException;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The planning API's (118) lock controller over the station's locker (over the lock manager of 083 and the
    /// in-process lock service of 038): the workspaces of one station share the write locks of a loaded medium and
    /// its descendants; another station gets it only once the last workspace gave it back.
    /// </summary>
    public class PlanningLockControllerTests : IDisposable
    {
        // Two stations on one in-process lock service, as the locker's own tests set them up.
        private readonly LockerAndRegistrationTests _stations = new LockerAndRegistrationTests();

        public void Dispose() => _stations.Dispose();

        private Locker Station(string field) =>
            (Locker)typeof(LockerAndRegistrationTests).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_stations);

        [Fact]
        public void WorkspacesOfAStation_ShareTheMediumsWriteLocks_UntilTheLastGivesThemBack()
        {
            var other = Station("_other");
            var controller = new LockController(Station("_station"));
            var events = new List<(LockEventType Type, Guid Initiator, int Guids)>();
            controller.LocksAcquired += (sender, e) => events.Add((e.LockEventType, e.Initiator, e.Guids.Count));
            controller.LocksReleased += (sender, e) => events.Add((e.LockEventType, e.Initiator, e.Guids.Count));
            Guid volume = Guid.NewGuid(), extension = Guid.NewGuid(), first = Guid.NewGuid(), second = Guid.NewGuid();

            var unlockFirst = controller.AcquireLocks(first, new[] { volume }, new[] { volume, extension, volume }, LockType.Exclusive, null);
            var unlockSecond = controller.AcquireLocks(second, new[] { volume }, new[] { volume, extension }, LockType.Exclusive, null);
            Assert.Equal(new[] { volume, extension }, unlockFirst.Keys.ToArray());
            Assert.Throws<LockException>(() => other.Acquire(new LockRequest(extension, LockLevel.Read, LockType.Read)));

            // The first workspace closes: the second still holds the locks.
            controller.ReleaseLocks(first, new[] { volume }, new[] { volume, extension });
            Assert.Throws<LockException>(() => other.Acquire(new LockRequest(volume, LockLevel.Read, LockType.Read)));

            // The second gives them back through the unlock actions it got.
            unlockSecond[volume]();
            unlockSecond[extension]();
            using (other.Acquire(new LockRequest(volume, LockLevel.Write, LockType.Write)))
            {
                // Now the medium is the other station's: this station's workspaces load it read-only.
                Assert.Throws<ObjectLockedException>(() => controller.AcquireLocks(first, new[] { volume }, new[] { volume }, LockType.Exclusive, null));
            }

            Assert.Equal((LockEventType.Acquire, first, 2), events[0]);
            Assert.Equal((LockEventType.Release, first, 2), events[2]);
        }
    }
}
