/*
 * Measures how long a chain of ping notifications takes to travel through the notification
 * service, and grades that time as Green, Yellow or Red. InitializeAsync must run first, because
 * it subscribes the receive handler. MeasureFlowOfNotificationsAsync then arms a one-shot timeout
 * timer and a cancellation callback, publishes the first ping and awaits a shared
 * TaskCompletionSource. Each matching ping that arrives lowers the remaining count and triggers
 * the next ping, so pings run strictly one after another, and the last one completes the source
 * with the elapsed time. The timer or the cancellation callback may complete the source first
 * instead; shared state is guarded by _lockObject.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Notifications.Dto.V1.SystemHealth;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.Notifications
{
    /// <summary>
    /// A class that measures the flow of ping-notifications.
    /// </summary>
    public class NotificationMeasurement : IDisposable
    {
        private ILogger _logger;
        private INotificationSendingManager _notificationSendingManager;
        private INotificationReceivingManager _notificationReceivingManager;
        private NotificationSubscriptionResponse _subscription;
        /// <summary>
        /// Completed once, by whichever comes first: the last expected ping (elapsed time), the
        /// timer (TaskCanceledException) or cancellation. The Try* calls turn any later completion
        /// into a no-op.
        /// </summary>
        private TaskCompletionSource<TimeSpan> _notificationReceived;
        /// <summary>
        /// Tracking id of the single ping in flight. It becomes null as soon as that ping is
        /// received, so repeats and pings with any other id are ignored.
        /// </summary>
        private Guid? _trackingId;
        /// <summary>
        /// Pings still to be received in the running measurement; read and changed only under
        /// _lockObject.
        /// </summary>
        private int _numberOfRemainingNotifications;
        private object _lockObject;
        private Timer _timer;
        /// <summary>
        /// Local time taken just before the first ping is sent; the final elapsed time is measured
        /// from here.
        /// </summary>
        private DateTime? _started;
        private CancellationTokenRegistration? _cancellationTokenRegistration;

        /// <summary>
        /// Initializes a new <see cref="NotificationMeasurement"/>.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="notificationReceivingManager">The notification receiving manager.</param>
        /// <param name="notificationSendingManager">The notification sending manager.</param>
        public NotificationMeasurement(ILogger logger, INotificationReceivingManager notificationReceivingManager, INotificationSendingManager notificationSendingManager)
        {
            _logger = logger;
            _notificationReceivingManager = notificationReceivingManager;
            _notificationSendingManager = notificationSendingManager;

            _lockObject = new();
            _notificationReceived = new();
        }

        /// <summary>
        /// Initializes the measurement asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The token to cancel the asynchronous task.</param>
        public async Task InitializeAsync(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Throws before subscribing, so a canceled call leaves no subscription behind.
                throw new TaskCanceledException("Canceled");
            }

            // Without this subscription no ping reaches OnPingNotificationReceived, and a
            // measurement can then end only by timeout or cancellation.
            _subscription =
                await _notificationReceivingManager.SubscribeToNotificationTypeAsync<PingNotification, string>(
                    new ReliableNotificationSubscriptionRequest<PingNotification>(OnPingNotificationReceived), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Dispose this measurement.
        /// </summary>
        public void Dispose()
        {
            CancellationTokenRegistration? registration;
            lock (_lockObject)
            {
                if (_subscription != null)
                {
                    _notificationReceivingManager.UnsubscribeFromNotificationType(_subscription);
                    _subscription = null;
                }

                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                // The registration is only taken out here and the field cleared, so a second
                // Dispose finds nothing. The cancellation callback itself takes _lockObject, so
                // waiting for it inside the lock could block both threads.
                registration = _cancellationTokenRegistration;
                _cancellationTokenRegistration = null;
            }

            // Disposed outside the lock, because it waits for a running cancellation callback.
            registration?.Dispose();
        }

        /// <summary>
        /// Measures the flow of notifications asynchronously.
        /// </summary>
        /// <param name="measurementConfiguration">The configuration for the measurement.</param>
        /// <param name="cancellationToken">The token to cancel the asynchronous task.</param>
        /// <returns>An asynchronous task that returns the result of the measurement.</returns>
        public async Task<PerformanceInfo> MeasureFlowOfNotificationsAsync(NotificationMeasurementConfiguration measurementConfiguration, CancellationToken cancellationToken)
        {
            // The number of remaining ping notifications.
            var numberOfRemainingNotifications = measurementConfiguration.NumberOfNotifications;

            cancellationToken.ThrowIfCancellationRequested();

            // The token is passed as callback state so OnCancellationRequested can cancel the
            // result with that same token. The timer has an infinite period, so it fires once
            // after Timeout milliseconds and bounds the whole chain of pings, not each single
            // ping.
            lock (_lockObject)
            {
                // Listen to cancellation requests.
                _cancellationTokenRegistration = cancellationToken.Register(OnCancellationRequested, cancellationToken);

                // Initialize the timer for timeouts.
                _timer = new Timer(OnTimer, null, TimeSpan.FromMilliseconds(measurementConfiguration.Timeout), Timeout.InfiniteTimeSpan);
                // Example: with NumberOfNotifications 3, the first reply leaves 2 and sends ping
                // two, the next leaves 1 and sends ping three, and the third reply reaches 0 and
                // completes the measurement.
                _numberOfRemainingNotifications = numberOfRemainingNotifications;
            }

            _started = DateTime.Now;
            var trackingId = Guid.NewGuid();

            lock (_lockObject)
            {
                // Set before publishing, so a reply that arrives at once already matches.
                _trackingId = trackingId;
            }

            // Checked again just before sending, so a cancellation during setup sends no ping.
            cancellationToken.ThrowIfCancellationRequested();

            // The tracking id goes into the scope of the published ping; the handler accepts a
            // ping only when its TrackingId equals _trackingId.
            using (var scope = new NotificationScope(NotificationScopeSelection.ThisExceptSender, trackingId, typeof(PingNotification)))
            {
                var serverId = _notificationSendingManager.ServerAddressId;
                await _notificationSendingManager.PublishNotificationAsync(new PublishReliableNotificationRequest(serverId, new PingNotification() { MachineNameSender = Environment.MachineName }), cancellationToken).ConfigureAwait(false);
            }

            // Resumes when the source is completed. A timeout or cancellation shows up here as an
            // exception, not as a result.
            var elapsedTime = await _notificationReceived.Task.ConfigureAwait(false);

            var result = new PerformanceInfo();
            result.Description = GetDescription(measurementConfiguration);
            result.MeasurementType = measurementConfiguration.MeasurementType;
            result.ResultState = GetResultState(measurementConfiguration, elapsedTime);
            result.TimeNeeded = elapsedTime;

            return result;
        }

        /// <summary>
        /// Returns the measurement's description based on the configuration.
        /// </summary>
        public static string GetDescription(NotificationMeasurementConfiguration measurementConfiguration)
        {
            // Example: 5 notifications gives "5 notifications:".
            return string.Format("{0} notifications:", measurementConfiguration.NumberOfNotifications);
        }

        /// <summary>
        /// Returns the result state based on the configuration and elapsed time.
        /// </summary>
        /// <param name="measurementConfiguration">The measurement configuration.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public static EnumSystemHealthState GetResultState(NotificationMeasurementConfiguration measurementConfiguration, TimeSpan elapsedTime)
        {
            // Both thresholds are in milliseconds and inclusive. With Green 100 and Yellow 500,
            // 100 ms gives Green, 300 ms gives Yellow and 501 ms gives Red. Yellow is tested only
            // after Green fails.
            if (elapsedTime.TotalMilliseconds <= measurementConfiguration.GreenThreshold)
            {
                return EnumSystemHealthState.Green;
            }
            else if (elapsedTime.TotalMilliseconds <= measurementConfiguration.YellowThreshold)
            {
                return EnumSystemHealthState.Yellow;
            }
            else
            {
                return EnumSystemHealthState.Red;
            }
        }

        private void OnPingNotificationReceived(object sender, NotificationEventArgs<PingNotification, string> args)
        {
            try
            {
                var timestamp = args.NotificationDto.CreationTimeStamp;

                // Only the presence of the timestamp is checked. The elapsed time comes from the
                // local clock, not from this value.
                if (!timestamp.HasValue)
                {
                    _logger.Error("The CreationTimeStamp of PingNotification has no value.");
                    return;
                }

                int remaining;
                lock (_lockObject)
                {
                    // Clearing the id at once means a second delivery of the same ping cannot
                    // lower the count twice.
                    if (!args.TrackingId.HasValue || _trackingId != args.TrackingId)
                    {
                        return;
                    }

                    _trackingId = null;
                    _numberOfRemainingNotifications--;
                    remaining = _numberOfRemainingNotifications;
                }

                if (remaining == 0 && _started.HasValue)
                {
                    // Stops the timer. If it fires anyway, its TrySetException finds the source
                    // already completed.
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }

                    var elapsedTime = DateTime.Now - _started.Value;

                    _notificationReceived.TrySetResult(elapsedTime);
                }
                else
                {
                    // A fresh id for each ping, so late replies to earlier pings no longer match.
                    var trackingId = Guid.NewGuid();

                    lock (_lockObject)
                    {
                        _trackingId = trackingId;
                    }

                    using (var scope = new NotificationScope(NotificationScopeSelection.ThisExceptSender, trackingId, typeof(PingNotification)))
                    {
                        var serverId = _notificationSendingManager.ServerAddressId;
                        _notificationSendingManager.PublishNotification(new PublishReliableNotificationRequest(serverId, new PingNotification() { MachineNameSender = Environment.MachineName }));
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown. If a republish fails, no further ping is sent,
                // and the measurement ends by timer or cancellation.
                _logger.Error(e);
            }
        }

        private void OnTimer(object state)
        {
            try
            {
                lock (_lockObject)
                {
                    _timer?.Dispose();
                    _timer = null;
                }

                // Ends the awaiting measurement with a TaskCanceledException. This does nothing if
                // the last ping already completed it.
                _notificationReceived?.TrySetException(new TaskCanceledException("Timed out"));
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private void OnCancellationRequested(object state)
        {
            try
            {
                lock (_lockObject)
                {
                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }

                    // Cancellation also unsubscribes, so no further pings are handled after the
                    // caller gives up.
                    if (_subscription != null)
                    {
                        _notificationReceivingManager.UnsubscribeFromNotificationType(_subscription);
                        _subscription = null;
                    }
                }

                // state is the token given at registration, so the awaiting caller gets a
                // cancellation that carries that token.
                _notificationReceived.TrySetCanceled((CancellationToken)state);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }
    }
}
