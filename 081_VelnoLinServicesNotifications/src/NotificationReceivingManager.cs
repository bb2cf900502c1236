using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Base of the receiving side: subscriptions go into the registry of the notification manager,
    /// the registry's subscription changes are forwarded to the receiving connector, and messages
    /// from the connector are handed back to the registry, which calls the subscribers.
    /// </summary>
    public abstract class NotificationReceivingManager : INotificationReceivingManager
    {
        protected readonly ILogger _logger;
        protected NotificationManager _notificationManager;
        protected NotificationSubscriptionForwarder _subscriptionForwarder;
        private IReceivingConnector _forwarderConnector;

        protected NotificationReceivingManager(ILoggerService loggerService, NotificationManager notificationManager)
        {
            _logger = loggerService.GetLogger(GetType());
            _notificationManager = notificationManager;
        }

        /// <summary>
        /// The id of this client among the notification clients.
        /// </summary>
        public abstract string ClientId { get; }

        /// <summary>
        /// Supplies the connector that subscriptions are made on.
        /// </summary>
        protected abstract IReceivingConnector CreateForwarder();

        private NotificationRegistry Registry => _notificationManager?.Registry;

        /// <summary>
        /// Connects the receiving connector and subscribes on it for every subscription the registry
        /// holds, including those made before this call. Call it after the notification manager is
        /// initialized.
        /// </summary>
        public virtual async Task InitializeAsync(CancellationToken cancellationToken = default)
        {
            _forwarderConnector = CreateForwarder();
            _subscriptionForwarder = new NotificationSubscriptionForwarder(_forwarderConnector);
            _subscriptionForwarder.MessageReceived += OnMessageReceived;

            _forwarderConnector.CreateBinders();
            await _forwarderConnector.ConnectAsync(cancellationToken).ConfigureAwait(false);

            var registry = Registry;
            registry.SubscriptionChanged = OnSubscriptionChanged;
            registry.SubscriptionChangedAsync = OnSubscriptionChangedAsync;

            await registry.NotifyAllSubscribedClientsAsync(Array.Empty<SubscriptionChangedEventArg>(), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Connects the receiving connector again and subscribes for the registry's subscriptions;
        /// subscriptions still held by the forwarder are kept.
        /// </summary>
        protected async Task ReconnectAsync(CancellationToken cancellationToken)
        {
            if (_forwarderConnector == null)
                return;

            try
            {
                await _forwarderConnector.ConnectAsync(cancellationToken).ConfigureAwait(false);
                await Registry.NotifyAllSubscribedClientsAsync(Array.Empty<SubscriptionChangedEventArg>(), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Error("Reconnecting the notification subscriptions failed.", e);
            }
        }

        /// <inheritdoc />
        public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
            where TDto : class, INotification
        {
            return Registry.SubscribeToNotificationType(subscriptionRequest);
        }

        /// <inheritdoc />
        public Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
            where TDto : class, INotification
        {
            return Registry.SubscribeToNotificationTypeAsync(subscriptionRequest, cancellationToken);
        }

        /// <inheritdoc />
        public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription)
        {
            // After Dispose the registry is gone, and with it every subscription.
            Registry?.UnsubscribeFromNotificationType(subscription);
        }

        /// <summary>
        /// Reports every subscription as empty to the connector, which drops its bindings. The
        /// subscriptions stay in the registry.
        /// </summary>
        public Task UnbindSubscriptionsAsync(CancellationToken cancellationToken)
        {
            var registry = Registry;
            if (registry == null || registry.SubscriptionChangedAsync == null)
                return Task.CompletedTask;

            return registry.FireSubscriptionChangedAsync(cancellationToken);
        }

        private void OnSubscriptionChanged(SubscriptionChangedEventArg args)
        {
            _subscriptionForwarder.Subscribe(args.Context, args.SubscriptionType, args.Categories, args.AllCategories, args.PatientGuids, args.AllPatients);
        }

        private Task OnSubscriptionChangedAsync(SubscriptionChangedEventArg args, CancellationToken cancellationToken)
        {
            return _subscriptionForwarder.SubscribeAsync(args.Context, args.SubscriptionType, args.Categories, args.AllCategories, args.PatientGuids, args.AllPatients, cancellationToken);
        }

        /// <summary>
        /// Applies the sender's scope selection, then hands the message to the registry.
        /// </summary>
        private void OnMessageReceived(string category, INotification notification, Guid? trackingId, NotificationScopeSelection? scopeSelection, string clientIdSender)
        {
            if (scopeSelection.HasValue)
            {
                var fromThisClient = !string.IsNullOrEmpty(clientIdSender) && string.Equals(clientIdSender, ClientId, StringComparison.OrdinalIgnoreCase);

                switch (scopeSelection.Value)
                {
                    case NotificationScopeSelection.None:
                        return;
                    case NotificationScopeSelection.ThisExceptSender when fromThisClient:
                        return;
                    case NotificationScopeSelection.ThisDevice when !fromThisClient:
                        return;
                }
            }

            try
            {
                Registry?.ProcessMessage(this, category, notification, trackingId, clientIdSender);
            }
            catch (Exception e)
            {
                _logger.Error($"Processing the notification {notification?.GetType()} failed.", e);
            }
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            var registry = Registry;
            if (registry != null)
            {
                registry.SubscriptionChanged = null;
                registry.SubscriptionChangedAsync = null;
            }

            if (_subscriptionForwarder != null)
            {
                _subscriptionForwarder.MessageReceived -= OnMessageReceived;
                _subscriptionForwarder.Dispose();
                _subscriptionForwarder = null;
            }
        }
    }
}
