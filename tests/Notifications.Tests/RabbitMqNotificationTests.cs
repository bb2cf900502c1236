using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Services.Notifications.Contract;
using Xunit;
using Xunit.Abstractions;

namespace Notifications.Tests
{
    /// <summary>
    /// Runs against the RabbitMQ server on 127.0.0.1 that rabbitmq-setup.sh starts.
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
    }
}
