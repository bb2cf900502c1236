using System;
using System.Linq;
using System.ServiceModel;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;
using Xunit;

namespace Services.Tests
{
    public class ReadWriteLockTests
    {
        /// <summary>
        /// The name passed to Initialize is the owner the service reports for this client's locks.
        /// </summary>
        internal static ILockManager CreateManager(ILockService service, string name)
        {
            var manager = LockClientParticipantsFactory.CreateLockManager(
                service,
                new NullLoggerService(),
                new FakeNotificationManager(),
                new FakeNotificationReceivingManager());
            manager.Initialize(name);
            return manager;
        }

        [Fact]
        public void ReadLocksAreSharedAndAWriteLockWaitsForTheirRelease()
        {
            using (var service = new LockService("LockServiceUnderTest", 0, null))
            using (var readerA = CreateManager(service, "reader-a"))
            using (var readerB = CreateManager(service, "reader-b"))
            using (var writer = CreateManager(service, "writer"))
            {
                var patient = Guid.NewGuid();
                var readA = new LockRequest(patient, LockLevel.Read, LockType.Read);
                var readB = new LockRequest(patient, LockLevel.Read, LockType.Read);

                readerA.AcquireLock(readA);
                readerB.AcquireLock(readB);

                var held = readerA.TryGetHeldLocks(LockOwnerScope.All, new[] { patient });
                Assert.Contains(held, lockInfo => lockInfo.Owner == "reader-a" && lockInfo.Level == LockLevel.Read);
                Assert.True(readerA.IsRegistered);
                // The service is queried under its own registered name, so the result lists the
                // locks of all three clients.
                service.Register("probe");
                Assert.Equal(new[] { "reader-a", "reader-b" },
                    service.TryGetHeldLocks("probe", LockOwnerScope.All, new[] { patient }, null)
                        .Select(lockInfo => lockInfo.Owner).OrderBy(owner => owner));

                var write = new LockRequest(patient, LockLevel.Write, LockType.Write);
                // A write request over held read locks does not block. It fails at once with a
                // fault naming the Level property, and nothing is left held for the writer.
                var refused = Assert.Throws<FaultException<LockRequestInvalidFault>>(() => writer.AcquireLock(write));
                Assert.Equal(nameof(LockRequest.Level), refused.Detail.PropertyName);
                Assert.Empty(writer.TryGetHeldLocks(LockOwnerScope.Own, new[] { patient }));

                readerA.ReleaseLock(readA);
                // One remaining reader is enough to keep refusing the write.
                Assert.Throws<FaultException<LockRequestInvalidFault>>(() => writer.AcquireLock(write));

                readerB.ReleaseLock(readB);
                // Only once both readers have released does the write lock succeed.
                writer.AcquireLock(write);

                Assert.Contains(writer.TryGetHeldLocks(LockOwnerScope.Own, new[] { patient }), lockInfo => lockInfo.Level == LockLevel.Write);
                // While the write lock stands, a new reader is refused.
                Assert.Throws<FaultException<LockRequestInvalidFault>>(() => readerA.AcquireLock(new LockRequest(patient, LockLevel.Read, LockType.Read)));
            }
        }

        [Fact]
        public void ClientUnknownToTheServiceRegistersAgainAndRestoresItsLocks()
        {
            using (var service = new LockService("LockServiceUnderTest", 0, null))
            using (var client = CreateManager(service, "client"))
            {
                var first = new LockRequest(Guid.NewGuid(), LockLevel.Write, LockType.Write);
                var second = new LockRequest(Guid.NewGuid(), LockLevel.Read, LockType.Read);
                client.AcquireLock(first);

                // The service loses the client (as after a restart of the service).
                service.Deregister("client");
                service.Register("probe");
                Assert.Empty(service.TryGetHeldLocks("probe", LockOwnerScope.All, null, null));

                // The next request runs against a service that no longer knows the client.
                // Afterwards both the new lock and the earlier one stand under "client".
                client.AcquireLock(second);

                var held = service.TryGetHeldLocks("probe", LockOwnerScope.Others, null, null);
                // Ids are compared sorted, since the result is checked without relying on its
                // order.
                Assert.Equal(new[] { first.InstanceId, second.InstanceId }.OrderBy(id => id), held.Select(lockInfo => lockInfo.InstanceId).OrderBy(id => id));
                Assert.All(held, lockInfo => Assert.Equal("client", lockInfo.Owner));
            }
        }

        [Fact]
        public void LockReleasedWhileTheConnectionIsLostStaysReleasedAfterReconnecting()
        {
            using (var service = new LockService("LockServiceUnderTest", 0, null))
            using (var client = CreateManager(service, "client"))
            {
                var request = new LockRequest(Guid.NewGuid(), LockLevel.Write, LockType.Write);
                client.AcquireLock(request);
                // Reporting the connection up then down leaves the client holding the lock while
                // disconnected.
                client.HandleServerConnectionStateChanged(true);
                client.HandleServerConnectionStateChanged(false);

                // The release happens while disconnected. On reconnect the lock must not be
                // restored to the service.
                client.ReleaseLock(request);
                client.HandleServerConnectionStateChanged(true);

                service.Register("probe");
                Assert.Empty(service.TryGetHeldLocks("probe", LockOwnerScope.All, null, null));
            }
        }

        [Fact]
        public void FirstSubscriptionWhileUnregisteredLetsALocksChangedHandlerReadTheLocks()
        {
            using (var service = new LockService("LockServiceUnderTest", 0, null))
            using (var client = CreateManager(service, "client"))
            {
                // The handler calls back into the same client from inside the change notification.
                client.LocalLocksChanged += (sender, args) => client.TryGetHeldLocks(LockOwnerScope.All, null);

                // Runs on another task with a bounded wait, so a hang inside the subscription
                // fails the test instead of stalling the run.
                var subscribe = System.Threading.Tasks.Task.Run(() => client.SubscribeToLockNotifications(null));

                Assert.True(subscribe.Wait(TimeSpan.FromSeconds(10)), "The subscription did not return.");
            }
        }
    }
}
