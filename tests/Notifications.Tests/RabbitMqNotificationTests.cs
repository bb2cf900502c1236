using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Client.Registration;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;
using Xunit.Abstractions;
using ConnectionState = VelnoLin.Services.Notifications.Contract.ConnectionState;

namespace Notifications.Tests
{
    /// <summary>
    /// Runs against the RabbitMQ server on 127.0.0.1 that rabbitmq-setup.sh starts. The tests share the client id (so
    /// the queues) of App.config, so they run one after the other, in this class.
    /// </summary>
    public class RabbitMqNotificationTests
    {
        private readonly ITestOutputHelper _output;

        public RabbitMqNotificationTests(ITestOutputHelper output)
        {
            _output = output;
        }

        [Fact]
        public async Task NotificationSentThroughRabbitMqReachesSubscriber()
        {
            // The connector is configured first, before any manager is built.
            TestCertificates.ConfigureRabbitMqConnector();
            var loggerService = new TestLoggerService();
            var manager = new RabbitMqNotificationManager(new NotificationRegistry(loggerService), loggerService);
            // These start as null so that finally disposes only what was created.
            RabbitMqNotificationReceivingManager receivingManager = null;
            RabbitMqNotificationSendingManager sendingManager = null;
            try
            {
                // The manager must be connected before the receiving and sending managers are
                // built on it.
                await manager.InitializeAsync();
                Assert.Equal(ConnectionState.Connected, manager.ConnectionState);

                receivingManager = new RabbitMqNotificationReceivingManager(loggerService, manager);
                await receivingManager.InitializeAsync();
                sendingManager = new RabbitMqNotificationSendingManager(loggerService, manager);
                sendingManager.Initialize();

                var received = new BlockingCollection<NotificationEventArgs<StudyChangedNotification, string>>();
                EventHandler<NotificationEventArgs<StudyChangedNotification, string>> handler = (sender, args) => received.Add(args);
                // The subscription is only for category "Beta" in the use-case context.
                await receivingManager.SubscribeToNotificationTypeAsync(
                    new CategoryNotificationSubscriptionRequest<StudyChangedNotification>(NotificationContext.UseCase, new[] { "Beta" }, handler),
                    default);

                // This "Alpha" notification must not reach the subscriber, which the final TryTake
                // checks.
                await sendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "not for this subscriber" }, "Alpha"), default);
                await sendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "over the broker" }, "Beta"), default);

                // The broker round trip gets up to 15 seconds. On timeout the failure message
                // carries the log.
                Assert.True(received.TryTake(out var args, TimeSpan.FromSeconds(15)), "No notification arrived. Log:" + Environment.NewLine + loggerService.Dump());
                Assert.Equal("over the broker", args.NotificationDto.Text);
                Assert.Equal("Beta", args.Category);
                // The sender id is the client id from App.config, which sender and receiver share
                // here.
                Assert.Equal("NotificationsTest", args.ClientIdSender);
                // Half a second without a second notification shows that the "Alpha" notification
                // was filtered out.
                Assert.False(received.TryTake(out _, TimeSpan.FromMilliseconds(500)));
                // This keeps the handler reachable until here, so the subscription cannot lose it
                // while the test waits.
                GC.KeepAlive(handler);
            }
            finally
            {
                // The receiving side is disposed before the manager it was built on.
                receivingManager?.Dispose();
                manager.Dispose();
                _output.WriteLine(loggerService.Dump());
            }
        }

        /// <summary>
        /// The server's lock service publishes the locks taken and given up; a station's lock client, subscribed as the
        /// patient screen (094) subscribes, learns of another station's lock.
        /// </summary>
        [Fact]
        public Task LockTakenAtTheServersLockServiceReachesTheOtherStationsLockClient() =>
            WithServersLockServiceAsync(async (service, loggerService, manager, receivingManager) =>
            {
                // Both stations share one notification manager and receiving manager. Only the
                // names given to Initialize tell them apart.
                using (var stationA = LockClientParticipantsFactory.CreateLockManager(service, loggerService, manager, receivingManager))
                using (var stationB = LockClientParticipantsFactory.CreateLockManager(service, loggerService, manager, receivingManager))
                {
                    stationA.Initialize("station-a");
                    stationB.Initialize("station-b");
                    // Only station B subscribes, and station A takes the lock.
                    await stationB.SubscribeToLockNotificationsAsync(null, CancellationToken.None);
                    // The semaphore is released once for the acquire and once for the release.
                    var changed = new SemaphoreSlim(0);
                    stationB.LocalLocksChanged += (sender, args) => changed.Release();

                    var patient = Guid.NewGuid();
                    var request = new LockRequest(patient, LockLevel.Write, LockType.Write, patient);
                    stationA.AcquireLock(request);
                    Assert.True(await changed.WaitAsync(TimeSpan.FromSeconds(15)), "No lock notification arrived.");
                    // The Others scope shows B the locks held by other stations, here station-a's
                    // write lock.
                    var held = Assert.Single(stationB.TryGetHeldLocks(LockOwnerScope.Others, new[] { patient }));
                    Assert.Equal(("station-a", LockLevel.Write), (held.Owner, held.Level));

                    stationA.ReleaseLock(request);
                    // The second wait consumes the release notification. After it, B sees no lock
                    // on the patient.
                    Assert.True(await changed.WaitAsync(TimeSpan.FromSeconds(15)), "No lock notification arrived.");
                    Assert.Empty(stationB.TryGetHeldLocks(LockOwnerScope.Others, new[] { patient }));
                }
            });

        /// <summary>
        /// The station's lock manager, as its start registers it (LockClientBootstrapperConfiguration), tells the
        /// station's screens (094's patients, 140's diagnosis) of another station's lock through the event aggregator.
        /// </summary>
        [Fact]
        public Task LockTakenByAnotherStationIsPublishedOnTheStationsEventAggregator() =>
            WithServersLockServiceAsync(async (service, loggerService, manager, receivingManager) =>
            {
                // The services the configuration depends on are registered by hand, as the
                // station's start provides them.
                var container = new OwsContainer();
                container.RegisterSingletonInstance<ILockService>(service);
                container.RegisterSingletonInstance<ILoggerService>(loggerService);
                container.RegisterSingletonInstance<INotificationManager>(manager);
                container.RegisterSingletonInstance<INotificationReceivingManager>(receivingManager);
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                new LockClientBootstrapperConfiguration().ConfigureContainer(container);
                using (var stationA = LockClientParticipantsFactory.CreateLockManager(service, loggerService, manager, receivingManager))
                using (var stationB = container.Resolve<ILockManager>())
                {
                    stationA.Initialize("station-a");
                    stationB.Initialize("station-b");
                    await stationB.SubscribeToLockNotificationsAsync(null, CancellationToken.None);
                    var published = new BlockingCollection<LockInfosChangedEventArgs>();
                    // The events are collected in a blocking collection so the test can wait for
                    // one with a timeout.
                    container.Resolve<IOwsEventAggregator>().GetEvent<LockInfosChangedEvent>().Subscribe(published.Add, true);

                    var patient = Guid.NewGuid();
                    stationA.AcquireLock(new LockRequest(patient, LockLevel.Write, LockType.Write, patient));
                    Assert.True(published.TryTake(out var args, TimeSpan.FromSeconds(15)), "No LockInfosChangedEvent was published.");
                    // The event may list other locks, so only the entry for this patient is
                    // checked.
                    Assert.Equal("station-a", Assert.Single(args.LockInfos, lockInfo => lockInfo.InstanceId == patient).Owner);
                }
            });

        /// <summary>
        /// Runs <paramref name="test"/> with the server's lock service publishing through the broker and the notification
        /// managers the stations' lock clients share (the one client id of App.config).
        /// </summary>
        private async Task WithServersLockServiceAsync(
            Func<LockService, TestLoggerService, RabbitMqNotificationManager, RabbitMqNotificationReceivingManager, Task> test)
        {
            TestCertificates.ConfigureRabbitMqConnector();
            var loggerService = new TestLoggerService();
            var manager = new RabbitMqNotificationManager(new NotificationRegistry(loggerService), loggerService);
            var receivingManager = new RabbitMqNotificationReceivingManager(loggerService, manager);
            var sendingManager = new RabbitMqNotificationSendingManager(loggerService, manager);
            try
            {
                // Connect first, then start receiving and sending, and only then create the lock
                // service that publishes through the sending manager.
                await manager.InitializeAsync();
                await receivingManager.InitializeAsync();
                sendingManager.Initialize();
                // The lock service is disposed before the managers it publishes through.
                using (var service = new LockService("LockServiceUnderTest", 0, loggerService, sendingManager))
                {
                    await test(service, loggerService, manager, receivingManager);
                }
            }
            finally
            {
                // The receiving manager is disposed before the manager it was built on.
                receivingManager.Dispose();
                manager.Dispose();
                _output.WriteLine(loggerService.Dump());
            }
        }
    }
}
