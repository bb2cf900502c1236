using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.ReadWriteLockService;
using VelnoLin.Services.ReadWriteLockService.Client;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Xunit;
using Xunit.Abstractions;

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
            TestCertificates.ConfigureRabbitMqConnector();
            var loggerService = new TestLoggerService();
            var manager = new RabbitMqNotificationManager(new NotificationRegistry(loggerService), loggerService);
            RabbitMqNotificationReceivingManager receivingManager = null;
            RabbitMqNotificationSendingManager sendingManager = null;
            try
            {
                await manager.InitializeAsync();
                Assert.Equal(ConnectionState.Connected, manager.ConnectionState);

                receivingManager = new RabbitMqNotificationReceivingManager(loggerService, manager);
                await receivingManager.InitializeAsync();
                sendingManager = new RabbitMqNotificationSendingManager(loggerService, manager);
                sendingManager.Initialize();

                var received = new BlockingCollection<NotificationEventArgs<StudyChangedNotification, string>>();
                EventHandler<NotificationEventArgs<StudyChangedNotification, string>> handler = (sender, args) => received.Add(args);
                await receivingManager.SubscribeToNotificationTypeAsync(
                    new CategoryNotificationSubscriptionRequest<StudyChangedNotification>(NotificationContext.UseCase, new[] { "Beta" }, handler),
                    default);

                await sendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "not for this subscriber" }, "Alpha"), default);
                await sendingManager.PublishNotificationAsync(
                    new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "over the broker" }, "Beta"), default);

                Assert.True(received.TryTake(out var args, TimeSpan.FromSeconds(15)), "No notification arrived. Log:" + Environment.NewLine + loggerService.Dump());
                Assert.Equal("over the broker", args.NotificationDto.Text);
                Assert.Equal("Beta", args.Category);
                Assert.Equal("NotificationsTest", args.ClientIdSender);
                Assert.False(received.TryTake(out _, TimeSpan.FromMilliseconds(500)));
                GC.KeepAlive(handler);
            }
            finally
            {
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
        public async Task LockTakenAtTheServersLockServiceReachesTheOtherStationsLockClient()
        {
            TestCertificates.ConfigureRabbitMqConnector();
            var loggerService = new TestLoggerService();
            var manager = new RabbitMqNotificationManager(new NotificationRegistry(loggerService), loggerService);
            var receivingManager = new RabbitMqNotificationReceivingManager(loggerService, manager);
            var sendingManager = new RabbitMqNotificationSendingManager(loggerService, manager);
            try
            {
                await manager.InitializeAsync();
                await receivingManager.InitializeAsync();
                sendingManager.Initialize();
                using (var service = new LockService("LockServiceUnderTest", 0, loggerService, sendingManager))
                using (var stationA = LockClientParticipantsFactory.CreateLockManager(service, loggerService, manager, receivingManager))
                using (var stationB = LockClientParticipantsFactory.CreateLockManager(service, loggerService, manager, receivingManager))
                {
                    stationA.Initialize("station-a");
                    stationB.Initialize("station-b");
                    await stationB.SubscribeToLockNotificationsAsync(null, CancellationToken.None);
                    var changed = new SemaphoreSlim(0);
                    stationB.LocalLocksChanged += (sender, args) => changed.Release();

                    var patient = Guid.NewGuid();
                    var request = new LockRequest(patient, LockLevel.Write, LockType.Write, patient);
                    stationA.AcquireLock(request);
                    Assert.True(await changed.WaitAsync(TimeSpan.FromSeconds(15)), "No lock notification arrived.");
                    var held = Assert.Single(stationB.TryGetHeldLocks(LockOwnerScope.Others, new[] { patient }));
                    Assert.Equal(("station-a", LockLevel.Write), (held.Owner, held.Level));

                    stationA.ReleaseLock(request);
                    Assert.True(await changed.WaitAsync(TimeSpan.FromSeconds(15)), "No lock notification arrived.");
                    Assert.Empty(stationB.TryGetHeldLocks(LockOwnerScope.Others, new[] { patient }));
                }
            }
            finally
            {
                receivingManager.Dispose();
                manager.Dispose();
                _output.WriteLine(loggerService.Dump());
            }
        }
    }
}
