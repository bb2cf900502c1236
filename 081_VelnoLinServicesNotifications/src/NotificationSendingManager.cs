using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Component that handles the initialization and sending of notifications for the Send Manager
    /// </summary>
    public abstract class NotificationSendingManager : INotificationSendingManager, IDisposable
    {
        /// <summary>
        /// Stays null until Initialize runs; both publish methods use a null value here to decide
        /// whether to queue the request instead of sending it.
        /// </summary>
        private ISendingConnector _publisher;
        private NotificationManager _notificationManager;
        /// <summary>
        /// Holds requests made before Initialize, in call order, so they can be sent in that same
        /// order once the connector exists.
        /// </summary>
        private List<PublishNotificationRequest> _publishRequests;

        /// <summary>
        /// Method to get the ISendingConnector which should be used to communicate with a `NotificationReceivingManager`.
        /// </summary>
        /// <returns>A `ISendingConnector` that is matching with the `IReceivingConnector`.</returns>
        protected abstract ISendingConnector GetConnector();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="notificationManager">NotificationManager for the NotificationSendingManager.</param>
        public NotificationSendingManager(NotificationManager notificationManager)
        {
            _notificationManager = notificationManager;
            _publishRequests = new List<PublishNotificationRequest>();
        }

        /// <summary>
        /// Prepare the notification sending and setup the connection.
        /// It's necessary to call this method before using the NotificationSendingManager.
        /// </summary>
        public void Initialize()
        {
            _publisher = GetConnector();

            // Queued requests go out through the synchronous PublishNotification and get the same
            // scope and registration checks applied to requests made after initialization.
            foreach (var publishRequest in _publishRequests)
            {
                PublishNotification(publishRequest);
            }

            // Clearing after the loop means a throw from Publish leaves every queued request in
            // the list, including any already sent.
            _publishRequests.Clear();
        }

        /// <summary>
        /// Publish the specified notification.
        /// </summary>
        /// <param name="request">Notification and all the parameters needed for publishing.</param>
        /// <param name="cancellationToken">Token which can be used to cancel the processing.</param>
        /// <returns>Task which can be awaited until the operation completes.</returns>
        public async Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken)
        {
            // Before Initialize the request is only queued and the returned task completes at
            // once, so awaiting it does not mean the notification was sent.
            if (_publisher == null)
            {
                _publishRequests.Add(request);
                return;
            }

            // A scope of None means the request is dropped without any message, while a null scope
            // is sent.
            if (request.ScopeSelection.HasValue && request.ScopeSelection.Value == NotificationScopeSelection.None)
            {
                return;
            }

            var context = request.Context;
            var notificationType = request.Notification.GetType();

            if (!_notificationManager.IsNotificationTypeRegistered(context, notificationType))
            {
                // Registration only happens when the type may belong to this context; otherwise
                // the call fails before anything reaches the connector.
                if (!_notificationManager.CanRegisterNotificationType(context, notificationType))
                {
                    throw new InvalidOperationException(
                        $"The notification type {notificationType.Name} " +
                        $"cannot be registered with the notification context {context} " +
                        $"because it is declared with a different context."
                    );
                }

                _notificationManager.RegisterNotificationType(notificationType);
            }

            await _publisher.PublishAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Publish the specified notification.
        /// </summary>
        /// <param name="request">Notification and all the parameters needed for publishing.</param>
        public void PublishNotification(PublishNotificationRequest request)
        {
            if (_publisher == null)
            {
                _publishRequests.Add(request);
                return;
            }

            if (request.ScopeSelection.HasValue && request.ScopeSelection.Value == NotificationScopeSelection.None)
            {
                return;
            }

            var context = request.Context;
            var notification = request.Notification;

            // Unlike the async path, this path registers the type without first checking whether
            // it may be registered in this context.
            if (!_notificationManager.IsNotificationTypeRegistered(context, notification.GetType()))
            {
                _notificationManager.RegisterNotificationType(notification.GetType());
            }

            _publisher.Publish(request);
        }

        /// <summary>
        /// The sender's guid.
        /// </summary>
        public Guid ClientGuid
        {
            get
            {
                return _notificationManager.ClientGuid;
            }
        }

        /// <summary>
        /// The guid of the server address
        /// </summary>
        public string ServerAddressId
        {
            get
            {
                // Calls GetConnector on every read instead of using the connector stored by
                // Initialize, so it works even before Initialize.
                return GetConnector().ServerAddressId;
            }
        }

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            // Setting the field to null makes a second Dispose do nothing; other members used
            // after Dispose will throw on the null manager.
            if (_notificationManager != null)
            {
                _notificationManager.Dispose();

                _notificationManager = null;
            }
        }
    }
}
