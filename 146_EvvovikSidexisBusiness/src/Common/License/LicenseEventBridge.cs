using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Notifications.Dto.V1.License;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.License;

namespace Evvovik.Sidexis.Business.Common.License
{
    /// <summary>
    /// While started, every <see cref="LicenseInfoUpdatedNotification"/> the server sends to this client is published
    /// as <see cref="LicenseInfoUpdatedEvent"/>, carrying the guid of the client the notification names, so the
    /// licence models reload the licence information. The bridge only passes the news on; the licence itself is
    /// read and checked by its models.
    /// </summary>
    public class LicenseEventBridge : ILicenseEventBridge
    {
        private readonly INotificationReceivingManager _receivingManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly SemaphoreSlim _mutex = new SemaphoreSlim(1);
        private NotificationSubscriptionResponse _subscription;

        public LicenseEventBridge(INotificationReceivingManager receivingManager, IOwsEventAggregator eventAggregator)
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
                    new CategoryNotificationSubscriptionRequest<LicenseInfoUpdatedNotification>(NotificationContext.LOCAL_CLIENT, OnLicenseInfoUpdated),
                    cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _mutex.Release();
            }
        }

        /// <summary>
        /// Ends the subscription; a bridge not started stays as it is.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken = default)
        {
            await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_subscription == null)
                {
                    return;
                }

                _receivingManager.UnsubscribeFromNotificationType(_subscription);
                _subscription = null;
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

        public void Stop()
        {
            Task.Run(() => StopAsync()).Wait();
        }

        private void OnLicenseInfoUpdated(object sender, NotificationEventArgs<LicenseInfoUpdatedNotification, string> e)
        {
            var notification = e?.NotificationDto;
            if (notification == null)
            {
                return;
            }

            _eventAggregator.GetEvent<LicenseInfoUpdatedEvent>().Publish(new LicenseInfoUpdatedArgs(notification.ClientGuid));
        }
    }
}
