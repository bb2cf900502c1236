using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Standalone;
using Xunit;

namespace Notifications.Tests
{
    public class StandaloneNotificationTests : IAsyncLifetime
    {
        private readonly TestLoggerService _loggerService = new TestLoggerService();
        private StandaloneNotificationManager _manager;
        private StandaloneNotificationSendingManager _sendingManager;
        private StandaloneNotificationReceivingManager _receivingManager;

        public async Task InitializeAsync()
        {
            var connector = new StandaloneConnector();
            _manager = new StandaloneNotificationManager(new NotificationRegistry(_loggerService), _loggerService, connector);
            await _manager.InitializeAsync();

            _receivingManager = new StandaloneNotificationReceivingManager(_loggerService, _manager, connector);
            await _receivingManager.InitializeAsync();

            _sendingManager = new StandaloneNotificationSendingManager(_manager, connector);
            _sendingManager.Initialize();
        }

        public Task DisposeAsync()
        {
            _receivingManager.Dispose();
            _sendingManager.Dispose();
            return Task.CompletedTask;
        }

        [Fact]
        public void PublishedNotificationReachesSubscriberInProcess()
        {
            var received = new BlockingCollection<NotificationEventArgs<StudyChangedNotification, string>>();
            EventHandler<NotificationEventArgs<StudyChangedNotification, string>> handler = (sender, args) => received.Add(args);

            _receivingManager.SubscribeToNotificationType(
                new CategoryNotificationSubscriptionRequest<StudyChangedNotification>(NotificationContext.UseCase, handler));

            _sendingManager.PublishNotification(
                new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "in process" }, "Alpha"));

            Assert.True(received.TryTake(out var args, TimeSpan.FromSeconds(5)));
            Assert.Equal("in process", args.NotificationDto.Text);
            Assert.Equal("Alpha", args.Category);
            GC.KeepAlive(handler);
        }

        [Fact]
        public async Task SubscriberForOneCategoryMissesOtherCategories()
        {
            var received = new BlockingCollection<NotificationEventArgs<StudyChangedNotification, string>>();
            EventHandler<NotificationEventArgs<StudyChangedNotification, string>> handler = (sender, args) => received.Add(args);

            await _receivingManager.SubscribeToNotificationTypeAsync(
                new CategoryNotificationSubscriptionRequest<StudyChangedNotification>(NotificationContext.UseCase, new[] { "Beta" }, handler),
                default);

            await _sendingManager.PublishNotificationAsync(
                new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "first" }, "Alpha"), default);
            await _sendingManager.PublishNotificationAsync(
                new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "second" }, "Beta"), default);

            Assert.True(received.TryTake(out var args, TimeSpan.FromSeconds(5)));
            Assert.Equal("second", args.NotificationDto.Text);
            Assert.False(received.TryTake(out _, TimeSpan.FromMilliseconds(300)));
            GC.KeepAlive(handler);
        }

        [Fact]
        public void UnsubscribedHandlerReceivesNothing()
        {
            var received = new BlockingCollection<NotificationEventArgs<StudyChangedNotification, string>>();
            EventHandler<NotificationEventArgs<StudyChangedNotification, string>> handler = (sender, args) => received.Add(args);

            var subscription = _receivingManager.SubscribeToNotificationType(
                new CategoryNotificationSubscriptionRequest<StudyChangedNotification>(NotificationContext.UseCase, handler));
            _receivingManager.UnsubscribeFromNotificationType(subscription);

            _sendingManager.PublishNotification(
                new PublishUseCaseNotificationRequest(new StudyChangedNotification { Text = "after unsubscribe" }, "Alpha"));

            Assert.False(received.TryTake(out _, TimeSpan.FromMilliseconds(300)));
            GC.KeepAlive(handler);
        }

        [Fact]
        public void ClientIdComesFromTheNotificationConfiguration()
        {
            Assert.Equal("NotificationsTest", _manager.ClientId);
        }

        [Fact]
        public void MigratorFromATypeToItselfIsRefused()
        {
            var registry = new NotificationRegistry(_loggerService);
            registry.RegisterNotificationType(typeof(StudyChangedNotification));

            Assert.Throws<InvalidOperationException>(() => registry.RegisterMigrator(new StudyChangedToItselfMigrator()));
        }

        [Fact]
        public void ProbingAnAssemblyFileReturnsItsNotificationTypes()
        {
            IEnumerable probed = new NotificationRegistry(_loggerService).ProbeNotificationTypes(typeof(StudyChangedNotification).Assembly.Location);

            Assert.Contains(typeof(StudyChangedNotification).FullName, probed.Cast<Type>().Select(type => type.FullName));
        }

        private sealed class StudyChangedToItselfMigrator : IMigrator
        {
            public Type SourceType => typeof(StudyChangedNotification);

            public Type TargetType => typeof(StudyChangedNotification);

            public INotification Convert(INotification source) => source;
        }

        [Fact]
        public void SubscriptionForUnregisteredCategoryIsRefused()
        {
            EventHandler<NotificationEventArgs<StudyChangedNotification, string>> handler = (sender, args) => { };

            Assert.Throws<ArgumentException>(() => _receivingManager.SubscribeToNotificationType(
                new CategoryNotificationSubscriptionRequest<StudyChangedNotification>(NotificationContext.UseCase, new[] { "Gamma" }, handler)));
        }
    }
}
