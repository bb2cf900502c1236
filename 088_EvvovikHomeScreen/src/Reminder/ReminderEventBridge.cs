namespace Evvovik.HomeScreen.Reminder
{
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoLin.Data.Notifications.Dto.V1.Reminder;
    using VelnoLin.Services.Notifications.Contract;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;

    /// <summary>
    /// While started, every <see cref="ReminderUpdatedNotification"/> (sent when any workstation saves the shared
    /// reminder list) is published as <see cref="ReminderUpdatedEvent"/>, so the home screen reloads its reminders.
    /// </summary>
    public class ReminderEventBridge
    {
        private readonly INotificationReceivingManager _receivingManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly SemaphoreSlim _mutex = new SemaphoreSlim(1);
        private NotificationSubscriptionResponse _subscription;

        public ReminderEventBridge(INotificationReceivingManager receivingManager, IOwsEventAggregator eventAggregator)
        {
            _receivingManager = receivingManager;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Subscribes to the notifications; a bridge already started stays as it is.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken = default)
        {
            await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_subscription != null)
                {
                    return;
                }

                _subscription = await _receivingManager.SubscribeToNotificationTypeAsync(
                    new CategoryNotificationSubscriptionRequest<ReminderUpdatedNotification>(NotificationContext.UseCase, OnReminderUpdated),
                    cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _mutex.Release();
            }
        }

        /// <summary>
        /// Runs <see cref="StartAsync"/> on the thread pool and waits, so a blocked calling (UI) thread cannot
        /// deadlock its awaits.
        /// </summary>
        public void Start()
        {
            Task.Run(() => StartAsync()).Wait();
        }

        private void OnReminderUpdated(object sender, NotificationEventArgs<ReminderUpdatedNotification, string> e)
        {
            var notification = e?.NotificationDto;
            if (notification == null)
            {
                return;
            }

            _eventAggregator.GetEvent<ReminderUpdatedEvent>().Publish(new ReminderUpdatedArgs(notification.ClientGuid));
        }
    }
}
