using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.SystemHealth.ClientModule.Models;
using Evvovik.SystemHealth.ClientModule.Properties;
using Evvovik.SystemHealth.ClientModule.RestClients;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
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
            Assert.Equal(new[] { string.Format(Resources.ServerDrive_NearlyFull, "D:", null) }, argument.Messages);
            Assert.Equal(60, argument.WarningPopupTimeout);

            monitor.Dispose();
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
            Assert.Equal(EnumSystemHealthState.Red, argument.State);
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
            receivingManager.Deliver(new SystemHealthNotification
            {
                RamState = SystemHealthState.Green,
                Partitions = new List<PartitionInfo> { new PartitionInfo { Drive = "C:", State = SystemHealthState.Green } }
            });

            Assert.Equal(2, published.Count);
            Assert.Equal(EnumSystemHealthState.Yellow, published[0].State);
            Assert.Equal(new[] { Resources.RamUtilizationHigh }, published[0].Messages);
            Assert.Equal(EnumSystemHealthState.Green, published[1].State);
            Assert.Empty(published[1].Messages);
        }

        private static (ClientSystemHealthMonitor, FakeReceivingManager) StartMonitor(List<SystemHealthEventArgument> published)
        {
            var eventAggregator = new OwsEventAggregator();
            eventAggregator.GetEvent<SystemHealthEvent>().Subscribe(published.Add);
            var receivingManager = new FakeReceivingManager();
            var loggerService = new NullLoggerService();
            var monitor = new ClientSystemHealthMonitor(loggerService, receivingManager, eventAggregator,
                () => new SystemHealthClient(SystemHealthClient.GetConfiguration(), loggerService));

            // No server answers here: the query after the subscription fails and is logged.
            monitor.Start();

            Assert.NotNull(receivingManager.Callback);
            return (monitor, receivingManager);
        }

        private sealed class FakeReceivingManager : INotificationReceivingManager
        {
            public EventHandler<NotificationEventArgs<SystemHealthNotification, string>> Callback { get; private set; }

            public int Unsubscribed { get; private set; }

            public string ClientId => "client";

            public void Deliver(SystemHealthNotification notification) =>
                Callback(this, new NotificationEventArgs<SystemHealthNotification, string>(notification, null, null, null, "server"));

            public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

            public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
                where TDto : class, INotification => throw new NotSupportedException();

            public Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
                where TDto : class, INotification
            {
                Callback = (EventHandler<NotificationEventArgs<SystemHealthNotification, string>>)(object)subscriptionRequest.CallbackAction;
                return Task.FromResult(new NotificationSubscriptionResponse(subscriptionRequest.Context, new List<SubscriptionResponseItem>()));
            }

            public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription) => Unsubscribed++;

            public Task UnbindSubscriptionsAsync(CancellationToken cancellationToken) => Task.CompletedTask;

            public void Dispose()
            {
            }
        }

        private sealed class NullLoggerService : ILoggerService
        {
            public ILogger GetLogger(string name) => new NullLogger();
            public ILogger GetLogger(Type type) => new NullLogger();
            public ILogger GetLogger(string name, string repositoryKey) => new NullLogger();
            public ILogger GetLogger(Type type, string repositoryKey) => new NullLogger();
            public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null) { }
            public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug) { }
            public string GetLoggerDefaultOutputDirectory() => string.Empty;
            public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
        }

        private sealed class NullLogger : ILogger
        {
            public bool IsDebugEnabled => false;
            public bool IsErrorEnabled => false;
            public bool IsInfoEnabled => false;
            public bool IsWarnEnabled => false;
            public void Debug(object message, Exception exception) { }
            public void Debug(object message) { }
            public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }
            public void DebugFormat(string format, object arg0, object arg1, object arg2) { }
            public void DebugFormat(string format, object arg0, object arg1) { }
            public void DebugFormat(string format, object arg0) { }
            public void DebugFormat(string format, params object[] args) { }
            public void Error(object message, Exception exception) { }
            public void Error(object message) { }
            public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }
            public void ErrorFormat(string format, object arg0, object arg1, object arg2) { }
            public void ErrorFormat(string format, object arg0, object arg1) { }
            public void ErrorFormat(string format, object arg0) { }
            public void ErrorFormat(string format, params object[] args) { }
            public void Info(object message, Exception exception) { }
            public void Info(object message) { }
            public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }
            public void InfoFormat(string format, object arg0, object arg1, object arg2) { }
            public void InfoFormat(string format, object arg0, object arg1) { }
            public void InfoFormat(string format, object arg0) { }
            public void InfoFormat(string format, params object[] args) { }
            public void Warn(object message, Exception exception) { }
            public void Warn(object message) { }
            public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }
            public void WarnFormat(string format, object arg0, object arg1, object arg2) { }
            public void WarnFormat(string format, object arg0, object arg1) { }
            public void WarnFormat(string format, object arg0) { }
            public void WarnFormat(string format, params object[] args) { }
        }
    }
}
