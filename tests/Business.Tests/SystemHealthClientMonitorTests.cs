using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.SystemHealth.ClientModule.Models;
using Evvovik.SystemHealth.ClientModule.Properties;
using Evvovik.SystemHealth.ClientModule.RestClients;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Standalone;
using VelnoLin.Tools.Extensions.Events;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The client's system health monitor turns the server's system health notifications into the
    /// system health event the application shows.
    /// </summary>
    public class SystemHealthClientMonitorTests
    {
        [Fact]
        public void Start_SubscribesAndTurnsANotificationIntoTheSystemHealthEvent()
        {
            var published = new List<SystemHealthEventArgument>();
            var (monitor, receivingManager) = StartMonitor(published);

            receivingManager.Deliver(new SystemHealthNotification
            {
                RamState = SystemHealthState.Green,
                Partitions = new List<PartitionInfo> { new PartitionInfo { Drive = "D:", State = SystemHealthState.Yellow } }
            });

            // Without an answer from the server, the monitor takes the server for another machine (null name).
            var argument = Assert.Single(published);
            Assert.Equal(EnumSystemHealthState.Yellow, argument.State);
            // The drive name and a null server name fill the resource's placeholders.
            Assert.Equal(new[] { string.Format(Resources.ServerDrive_NearlyFull, "D:", null) }, argument.Messages);
            Assert.Equal(60, argument.WarningPopupTimeout);

            monitor.Dispose();
            // Dispose gives up the subscription exactly once.
            Assert.Equal(1, receivingManager.Unsubscribed);
        }

        [Fact]
        public void Notification_AFullDriveOrDangerousRamRaisesTheStateToRed()
        {
            var published = new List<SystemHealthEventArgument>();
            var (_, receivingManager) = StartMonitor(published);

            receivingManager.Deliver(new SystemHealthNotification
            {
                RamState = SystemHealthState.Red,
                Partitions = new List<PartitionInfo>
                {
                    new PartitionInfo { Drive = "C:", State = SystemHealthState.Green },
                    new PartitionInfo { Drive = "D:", State = SystemHealthState.Red },
                    new PartitionInfo { Drive = "E:", State = SystemHealthState.Yellow }
                }
            });

            var argument = Assert.Single(published);
            // Red from the drive or the RAM outweighs the yellow drive.
            Assert.Equal(EnumSystemHealthState.Red, argument.State);
            // Drive messages come in the listed order, then the RAM message; the green drive adds
            // none.
            Assert.Equal(new[]
            {
                string.Format(Resources.ServerDrive_Full, "D:", null),
                string.Format(Resources.ServerDrive_NearlyFull, "E:", null),
                Resources.RamUtilizationDangerous
            }, argument.Messages);
        }

        [Fact]
        public void Notification_AllHealthyPublishesTheAllClear()
        {
            var published = new List<SystemHealthEventArgument>();
            var (_, receivingManager) = StartMonitor(published);

            receivingManager.Deliver(new SystemHealthNotification
            {
                RamState = SystemHealthState.Yellow,
                Partitions = new List<PartitionInfo> { new PartitionInfo { Drive = "C:", State = SystemHealthState.Green } }
            });
            // A second notification publishes again even when all is green: Green with no
            // messages.
            receivingManager.Deliver(new SystemHealthNotification
            {
                RamState = SystemHealthState.Green,
                Partitions = new List<PartitionInfo> { new PartitionInfo { Drive = "C:", State = SystemHealthState.Green } }
            });

            Assert.Equal(2, published.Count);
            Assert.Equal(EnumSystemHealthState.Yellow, published[0].State);
            // Yellow RAM gives the high-use message; the green drive adds none.
            Assert.Equal(new[] { Resources.RamUtilizationHigh }, published[0].Messages);
            Assert.Equal(EnumSystemHealthState.Green, published[1].State);
            Assert.Empty(published[1].Messages);
        }

        [Fact]
        public async Task Start_OnTheNotificationServices_ReceivesTheServersInfoNotification()
        {
            // The program's in-process notification services (its standalone start); the server module publishes the
            // system health notification as an info notification.
            var loggerService = new PatientManagementTests.NullLoggerService();
            var connector = new StandaloneConnector();
            var manager = new StandaloneNotificationManager(new NotificationRegistry(loggerService), loggerService, connector);
            await manager.InitializeAsync();
            var receivingManager = new StandaloneNotificationReceivingManager(loggerService, manager, connector);
            // The receiving and sending managers both take the initialized manager, so it must be
            // initialized first.
            await receivingManager.InitializeAsync();
            var sendingManager = new StandaloneNotificationSendingManager(manager, connector);
            sendingManager.Initialize();
            // The event may arrive on another thread; TryTake waits up to 100 ms for it.
            var published = new BlockingCollection<SystemHealthEventArgument>();
            var eventAggregator = new OwsEventAggregator();
            eventAggregator.GetEvent<SystemHealthEvent>().Subscribe(published.Add);
            var monitor = new ClientSystemHealthMonitor(loggerService, receivingManager, eventAggregator, () => null);

            monitor.Start();

            // The subscription completes in the background: the notification is sent until the monitor has one.
            SystemHealthEventArgument argument = null;
            // At most 50 rounds of a 100 ms wait, about five seconds, before the assertion fails.
            for (var attempt = 0; attempt < 50 && argument == null; attempt++)
            {
                await sendingManager.PublishNotificationAsync(new PublishInfoNotificationRequest(
                    new SystemHealthNotification { RamState = SystemHealthState.Red, Partitions = new List<PartitionInfo>() }), CancellationToken.None);
                published.TryTake(out argument, TimeSpan.FromMilliseconds(100));
            }

            Assert.NotNull(argument);
            Assert.Equal(EnumSystemHealthState.Red, argument.State);
            Assert.Equal(new[] { Resources.RamUtilizationDangerous }, argument.Messages);
            // Keeps the subscribed monitor from being collected before the test ends.
            GC.KeepAlive(monitor);
        }

        private static (ClientSystemHealthMonitor, FakeReceivingManager) StartMonitor(List<SystemHealthEventArgument> published)
        {
            var eventAggregator = new OwsEventAggregator();
            eventAggregator.GetEvent<SystemHealthEvent>().Subscribe(published.Add);
            var receivingManager = new FakeReceivingManager();
            var loggerService = new PatientManagementTests.NullLoggerService();
            var monitor = new ClientSystemHealthMonitor(loggerService, receivingManager, eventAggregator,
                () => new SystemHealthClient(SystemHealthClient.GetConfiguration(), loggerService));

            // No server answers here: the query after the subscription fails and is logged.
            monitor.Start();

            // The fake's subscription completes at once, so the callback is already set here; the
            // standalone test has to retry instead.
            Assert.NotNull(receivingManager.Callback);
            return (monitor, receivingManager);
        }

        private sealed class FakeReceivingManager : INotificationReceivingManager
        {
            /// <summary>
            /// Only system health subscriptions are supported: the cast in
            /// SubscribeToNotificationTypeAsync throws InvalidCastException for any other type.
            /// </summary>
            public EventHandler<NotificationEventArgs<SystemHealthNotification, string>> Callback { get; private set; }

            public int Unsubscribed { get; private set; }

            public string ClientId => "client";

            /// <summary>
            /// Calls the callback directly with "server" as the sender id; it throws
            /// NullReferenceException if nothing has subscribed.
            /// </summary>
            public void Deliver(SystemHealthNotification notification) =>
                Callback(this, new NotificationEventArgs<SystemHealthNotification, string>(notification, null, null, null, "server"));

            public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

            /// <summary>
            /// The synchronous subscription throws, so only the asynchronous one may be used.
            /// </summary>
            public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
                where TDto : class, INotification => throw new NotSupportedException();

            public Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
                where TDto : class, INotification
            {
                // The cast goes through object because TDto is not known to be
                // SystemHealthNotification where this compiles.
                Callback = (EventHandler<NotificationEventArgs<SystemHealthNotification, string>>)(object)subscriptionRequest.CallbackAction;
                return Task.FromResult(new NotificationSubscriptionResponse(subscriptionRequest.Context, new List<SubscriptionResponseItem>()));
            }

            /// <summary>
            /// Counts calls only; which subscription was given is not checked.
            /// </summary>
            public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription) => Unsubscribed++;

            public Task UnbindSubscriptionsAsync(CancellationToken cancellationToken) => Task.CompletedTask;

            public void Dispose()
            {
            }
        }
    }
}
