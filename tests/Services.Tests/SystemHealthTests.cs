using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using Evvovik.SystemHealth.ServerModule;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using Xunit;

namespace Services.Tests
{
    public class SystemHealthMeasurementTests
    {
        /// <summary>
        /// A single item is measured. The thresholds are compared with the time needed.
        /// </summary>
        private static DatabaseMeasurementConfiguration Thresholds(long green, long yellow)
        {
            return new DatabaseMeasurementConfiguration { MeasurementType = EnumMeasurementType.SMALL_COMMITS, NumberOfItems = 1, GreenThreshold = green, YellowThreshold = yellow };
        }

        [Fact]
        public void Executed_measurement_below_green_threshold_rates_green_with_its_time()
        {
            // A maximum time of 0 does not end the measurement, since CanProceed stays true below.
            var measurement = new PerformanceMeasurement(EnumMeasurementType.SMALL_COMMITS, "10 small commits", CancellationToken.None, 0, Thresholds(60000, 120000));

            measurement.StartTimer();
            Assert.True(measurement.CanProceed());
            measurement.StopTimer();
            var info = measurement.ToPerformanceInfo();

            Assert.Equal(EnumSystemHealthState.Green, info.ResultState);
            Assert.Equal(EnumMeasurementType.SMALL_COMMITS, info.MeasurementType);
            Assert.Equal("10 small commits", info.Description);
            Assert.NotNull(info.TimeNeeded);
            Assert.Null(info.Error);
        }

        [Fact]
        public void Time_at_or_above_both_thresholds_rates_red()
        {
            // Both thresholds 0: every executed test is red.
            var measurement = new PerformanceMeasurement(EnumMeasurementType.LARGE_COMMITS, "large", CancellationToken.None, 0, Thresholds(0, 0));
            measurement.StartTimer();
            measurement.StopTimer();

            Assert.Equal(EnumSystemHealthState.Red, measurement.ToPerformanceInfo().ResultState);
        }

        [Fact]
        public void Time_between_green_and_yellow_threshold_rates_yellow()
        {
            // Green is 0 and yellow is 60000, so any quick run lands between them and rates
            // yellow.
            var measurement = new PerformanceMeasurement(EnumMeasurementType.EXACT_SEARCH_READ, "reads", CancellationToken.None, 0, Thresholds(0, 60000));
            measurement.StartTimer();
            measurement.StopTimer();

            Assert.Equal(EnumSystemHealthState.Yellow, measurement.ToPerformanceInfo().ResultState);
        }

        [Fact]
        public void Cancellation_stops_the_measurement_and_rates_red_without_time()
        {
            using (var cancellation = new CancellationTokenSource())
            {
                var measurement = new PerformanceMeasurement(EnumMeasurementType.SMALL_COMMITS, "commits", cancellation.Token, 0, Thresholds(60000, 120000));
                measurement.StartTimer();
                // The cancellation comes after the start, so it is seen by CanProceed and not by
                // StartTimer.
                cancellation.Cancel();

                Assert.False(measurement.CanProceed());
                // A stopped measurement never resumes.
                Assert.False(measurement.CanProceed());
                var info = measurement.ToPerformanceInfo();
                Assert.Equal("Cancelled by user", info.Error);
                Assert.Equal(EnumSystemHealthState.Red, info.ResultState);
                // A cancelled run has no time, and its state is red.
                Assert.Null(info.TimeNeeded);
            }
        }

        [Fact]
        public void Exceeding_the_maximum_time_ends_with_timeout()
        {
            var measurement = new PerformanceMeasurement(EnumMeasurementType.LARGE_COMMITS, "commits", CancellationToken.None, 1, Thresholds(60000, 120000));
            measurement.StartTimer();
            // Sleeping 20 ms passes the maximum time of 1 given above.
            Thread.Sleep(20);

            Assert.False(measurement.CanProceed());
            Assert.Equal("Timeout", measurement.ToPerformanceInfo().Error);
        }

        [Fact]
        public void Measurement_that_never_ran_has_neither_state_nor_time()
        {
            var measurement = new PerformanceMeasurement(EnumMeasurementType.SMALL_COMMITS, "commits", CancellationToken.None, 0, Thresholds(60000, 120000));

            // A measurement that was never started cannot proceed, and it yields no state, no time
            // and an empty info text.
            Assert.False(measurement.CanProceed());
            var info = measurement.ToPerformanceInfo();
            Assert.Null(info.ResultState);
            Assert.Null(info.TimeNeeded);
            Assert.Equal(string.Empty, PerformanceInfoHelper.GetInfo(info));
        }

        [Fact]
        public void Logged_performance_info_is_one_line_and_the_error_wins_over_the_time()
        {
            var logger = new RecordingLogger();
            // Both an error and a time are set. The line shows type, description, then the error
            // in place of the time, then the state.
            var info = new PerformanceInfo { MeasurementType = EnumMeasurementType.DiskRead, Description = "1 MB read", TimeNeeded = TimeSpan.FromMilliseconds(12), Error = "disk gone", ResultState = EnumSystemHealthState.Red };

            logger.LogPerformanceInfo(info);

            Assert.Equal(new[] { "DiskRead 1 MB read: disk gone Red" }, logger.Lines);
        }

        [Fact]
        public void Logged_server_information_names_each_value_by_its_description()
        {
            var logger = new RecordingLogger();
            // Only the machine name is set. Values that are missing are logged as "n.a." under the
            // "Server" header, indented by two spaces.
            var info = new ServerSystemInformation
            {
                MachineName = "SRV01",
                HardDisks = new List<StorageInfo>(),
                Partitions = new List<Evvovik.SystemHealth.Contracts.PartitionInfo>()
            };

            logger.LogServerSystemInformation(info);

            Assert.Equal("Server", logger.Lines[0]);
            Assert.Equal("  Machine name: SRV01", logger.Lines[1]);
            Assert.Contains("  Modules total startup time: n.a.", logger.Lines);
        }

        [Fact]
        public void Unknown_description_key_is_rejected()
        {
            // An unknown key throws ArgumentException instead of falling back to the key itself.
            Assert.Throws<ArgumentException>(() => "NoSuchKey".GetDescription());
        }

        [Fact]
        public void Health_states_convert_to_the_notification_states_by_name()
        {
            // The states are matched by name, so each health state needs a notification state of
            // the same name.
            Assert.Equal(SystemHealthState.Yellow, Evvovik.SystemHealth.Common.Converter.RestToNotificationConverter.ConvertToNotification(EnumSystemHealthState.Yellow));
            Assert.Equal(SystemHealthState.Red, Evvovik.SystemHealth.Common.Converter.RestToNotificationConverter.ConvertToNotification(EnumSystemHealthState.Red));
        }
    }

    public class SystemHealthPingResponderTests
    {
        [Fact]
        public void Ping_is_echoed_reliably_to_its_sender_and_unsubscribed_on_dispose()
        {
            var receiver = new CapturingReceivingManager();
            var sender = new CapturingSendingManager();
            var trackingId = Guid.NewGuid();
            // The sender name differs in case from the event's client id "client-7". The reply
            // must go to MachineNameSender.
            var ping = new PingNotification { MachineNameSender = "CLIENT-7" };

            // The responder subscribes reliably when it is built and unsubscribes exactly once
            // when disposed.
            using (new PingNotificationResponder(receiver, sender))
            {
                Assert.Equal(NotificationContext.Reliable, receiver.Request.Context);
                // The callback is invoked inside the using block, while the responder is still
                // subscribed.
                receiver.Callback(this, new NotificationEventArgs<PingNotification, string>(ping, null, trackingId, null, "client-7"));
            }

            var published = Assert.Single(sender.Published);
            Assert.IsType<PublishReliableNotificationRequest>(published);
            Assert.Equal("CLIENT-7", published.ClientId);
            Assert.Same(ping, published.Notification);
            Assert.Equal(trackingId, published.TrackingId);
            // The reply reaches only the pinging device, carrying the same notification and
            // tracking id.
            Assert.Equal(NotificationScopeSelection.ThisDevice, published.ScopeSelection);
            Assert.Equal(1, receiver.Unsubscribed);
        }

        private sealed class CapturingReceivingManager : INotificationReceivingManager
        {
            public NotificationSubscriptionRequest Request;
            public EventHandler<NotificationEventArgs<PingNotification, string>> Callback;
            public int Unsubscribed;

            public string ClientId => "server";
            public Task InitializeAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

            public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
                where TDto : class, INotification
            {
                Request = subscriptionRequest;
                // The callback is typed by the generic TDto, so the cast goes through object. It
                // holds only for PingNotification, the one type subscribed here.
                Callback = (EventHandler<NotificationEventArgs<PingNotification, string>>)(object)subscriptionRequest.CallbackAction;
                return new NotificationSubscriptionResponse(subscriptionRequest.Context, new[] { new SubscriptionResponseItem(typeof(TDto), Guid.NewGuid()) });
            }

            public Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
                where TDto : class, INotification
                => Task.FromResult(SubscribeToNotificationType(subscriptionRequest));

            public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription) => Unsubscribed++;
            public Task UnbindSubscriptionsAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public void Dispose() { }
        }

        private sealed class CapturingSendingManager : INotificationSendingManager
        {
            public readonly List<PublishNotificationRequest> Published = new List<PublishNotificationRequest>();

            public Guid ClientGuid => Guid.Empty;
            public string ServerAddressId => "server";
            public void Initialize() { }
            public void PublishNotification(PublishNotificationRequest request) => Published.Add(request);

            public Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken)
            {
                Published.Add(request);
                return Task.CompletedTask;
            }

            public void Dispose() { }
        }
    }

    /// <summary>Test double: a logger that keeps the info lines.</summary>
    internal sealed class RecordingLogger : NullLogger
    {
        public readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Info is reported as enabled, so code that checks it before logging still writes lines.
        /// </summary>
        public override bool IsInfoEnabled => true;
        /// <summary>
        /// A null message is recorded as null, not as an empty string.
        /// </summary>
        public override void Info(object message, Exception exception) => Lines.Add(message?.ToString());
        public override void Info(object message) => Lines.Add(message?.ToString());
    }
}
