using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications.Standalone
{
    /// <summary>
    /// Uses an internal mechanism to handle incoming and outgoing notifications.
    /// </summary>
    /// <remarks>
    /// This connector class is useful for situations where the application would like to use the service 
    /// for internal purposes, but not send/receive requests via an external service provider (e.g. RabbitMq).
    /// </remarks>
    public class StandaloneConnector : IConnector, IReceivingConnector, ISendingConnector
    {
        /// <summary>
        /// List of subscriptions.
        /// </summary>
        private List<StandaloneSubscription> _subscriptions;

        /// <summary>
        /// The ID of the client.
        /// </summary>
        public string ClientId { get; private set; }

        /// <summary>
        /// The ID of the server.
        /// </summary>
        public string ServerAddressId { get; private set; }

        /// <summary>
        /// Gets the current state of the connection.
        /// Value will always be <see cref="ConnectionState.Connected"/>.
        /// </summary>
        public ConnectionState ConnectionState => ConnectionState.Connected;

        /// <summary>
        /// Gets the error message associated with the current connection.
        /// Value will always be an empty string.
        /// </summary>
        public string ErrorMessage => string.Empty;

        /// <summary>
        /// Event raised when the connection state has been changed.
        /// </summary>
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Creates a new instance of the <see cref="StandaloneConnector"/> object.
        /// </summary>
        public StandaloneConnector()
        {
            // Fixed placeholder, since this connector never talks to a real server.
            ServerAddressId = "Std_Server";
            // The initial capacity of 256 only reserves space; the list still grows past it as
            // more subscriptions are added.
            _subscriptions = new List<StandaloneSubscription>(256);
        }

        /// <summary>
        /// Creates the binders. Does nothing for this connector.
        /// </summary>
        /// <inheritdoc/>
        public void CreateBinders()
        {
        }

        /// <summary>
        /// Establishes a connection to the server.
        /// Parameters do nothing.
        /// </summary>
        /// <inheritdoc/>
        public Task ConnectAsync(string serverName, string virtualHost, ushort port, bool deleteExchangesOnDispose, CancellationToken cancellationToken)
        {
            // No connection exists to open, so the server, host, port and exchange settings are
            // ignored and ClientId is left unchanged.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Establishes a connection to the server.
        /// </summary>
        /// <inheritdoc/>
        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            // A missing NotificationConfiguration section is allowed and falls back to the machine
            // name, but a section that is present must carry a non-empty ClientId.
            var config = (NotificationConfigurationSection)ConfigurationManager.GetSection(NotificationConfigurationSection.SectionName);
            if (config == null)
            {
                // The machine name gives each host its own client identity when no configuration
                // is supplied.
                ClientId = Environment.MachineName;
                return Task.CompletedTask;
            }

            // Null-conditional access handles a section that is present but has no ClientId
            // element, and treats it the same as an empty value.
            if (string.IsNullOrEmpty(config.ClientId?.Value))
                throw new InvalidOperationException($"The <ClientId> field in the NotificationConfiguration configuration section is invalid.");

            // ClientId is set only here and in the fallback above, so it stays null until this
            // overload of ConnectAsync has run.
            ClientId = config.ClientId.Value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reconnects to the server.
        /// </summary>
        /// <inheritdoc/>
        public Task ReconnectAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        /// <inheritdoc/>
        public Task DisconnectAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <inheritdoc/>
        public void Dispose()
        {
            
        }

        /// <summary>
        /// Publishes a notification request on a background task.
        /// Calls to all subscribers one after another.
        /// </summary>
        /// <inheritdoc/>
        public Task PublishAsync(PublishNotificationRequest request, CancellationToken cancellationToken)
        {
            // The subscribers run one after another on a single pool thread, so the returned task
            // completes only after every callback has returned. The cancellation token is not
            // passed on.
            return Task.Run(() =>
            {
                foreach (var subscription in _subscriptions)
                {
                    // Every subscription receives every request, together with this connector's
                    // ClientId as the sender. StandaloneSubscription.Invoke decides from the
                    // category and patient whether its callback runs.
                    subscription.Invoke(request.Context, request.Category, request.PatientGuid, request.Notification, request.TrackingId, request.ScopeSelection, ClientId);
                }
            });
        }

        /// <summary>
        /// Publishes a notification request synchronously.
        /// Calls to all subscribers synchronously.
        /// </summary>
        /// <remarks>
        /// This synchronous method performs the same function as 
        /// <see cref="PublishAsync"/>, but on the calling thread.
        /// </remarks>
        /// <inheritdoc/>
        public void Publish(PublishNotificationRequest request)
        {
            // Runs the same loop as PublishAsync, but on the caller's thread, so the call blocks
            // until all callbacks have returned.
            foreach (var subscription in _subscriptions)
            {
                subscription.Invoke(request.Context, request.Category, request.PatientGuid, request.Notification, request.TrackingId, request.ScopeSelection, ClientId);
            }
        }

        /// <summary>
        /// Subscribes to notifications of a category or sub-category.
        /// </summary>
        /// <param name="context">The notification context.</param>
        /// <param name="subscriptionType">The subscription type.</param>
        /// <param name="category">The notification category.</param>
        /// <param name="patientGuid">The patient guid.</param>
        /// <param name="callback">The notification callback.</param>
        /// <returns>A disposable subscription object.</returns>
        public IDisposable SubscribeForNotifications(NotificationContext context, Type subscriptionType, string category, Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            var notificationSubscription = new StandaloneSubscription(context, subscriptionType, category, patientGuid, callback);
            // Hooking Disposed is what takes the subscription out of the list again. Without it, a
            // disposed subscription would keep being invoked.
            notificationSubscription.Disposed += Subscription_Disposed;

            _subscriptions.Add(notificationSubscription);
            return notificationSubscription;
        }

        /// <summary>
        /// When a subscription object is disposed, the object needs to be removed from the internal subscription list.
        /// </summary>
        /// <param name="sender">The disposed subscription object.</param>
        /// <param name="args">Any event args that may be attached.</param>
        private void Subscription_Disposed(object sender, EventArgs args)
        {
            // The sender is always a StandaloneSubscription, because this handler is attached only
            // to subscriptions created in this class.
            var subscription = (StandaloneSubscription)sender;

            // Remove uses the default equality of StandaloneSubscription and removes one entry. A
            // subscription that is disposed twice finds nothing to remove the second time.
            _subscriptions.Remove(subscription);
        }


        /// <summary>
        /// Subscribes to notifications of all categories or sub-categories.
        /// </summary>
        /// <param name="context">The notification context.</param>
        /// <param name="subscriptionType">The subscription type.</param>
        /// <param name="patientGuid">The patient guid.</param>
        /// <param name="callback">The notification callback.</param>
        /// <returns>A disposable subscription object.</returns>
        public IDisposable SubscribeForNotifications(NotificationContext context, Type subscriptionType, Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            // "*" is the category that marks a subscription to every category.
            var notificationSubscription = new StandaloneSubscription(context, subscriptionType, "*", patientGuid, callback);
            notificationSubscription.Disposed += Subscription_Disposed;

            _subscriptions.Add(notificationSubscription);
            return notificationSubscription;
        }

        /// <summary>
        /// Subscribes to notifications of a category or sub-category asynchronously.
        /// Recommeded to use synchronous <see cref="SubscribeForNotifications(NotificationContext, Type, string, Guid?, Action{string, INotification, Guid?, NotificationScopeSelection?, string})"/> instead.
        /// </summary>
        /// <inheritdoc/>
        public Task<IDisposable> SubscribeForNotificationsAsync(NotificationContext context, Type subscriptionType, string category, Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback, CancellationToken cancellationToken)
        {
            // The only work done on the pool thread is building the subscription and adding it to
            // the list, so the result matches the synchronous overload. The cancellation token is
            // not used.
            return Task.Run(() =>
            {
                var notificationSubscription = new StandaloneSubscription(context, subscriptionType, category, patientGuid, callback);
                notificationSubscription.Disposed += Subscription_Disposed;

                _subscriptions.Add(notificationSubscription);
                return (IDisposable)notificationSubscription;
            });
        }

        /// <summary>
        /// Subscribes to notifications of all categories asynchronously.
        /// Recommeded to use synchronous <see cref="SubscribeForNotifications(NotificationContext, Type, Guid?, Action{string, INotification, Guid?, NotificationScopeSelection?, string})"/> instead.
        /// </summary>
        /// <inheritdoc/>
        public Task<IDisposable> SubscribeForNotificationsAsync(NotificationContext context, Type subscriptionType, Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // Uses the same "*" all-categories marker as the synchronous overload.
                var notificationSubscription = new StandaloneSubscription(context, subscriptionType, "*", patientGuid, callback);
                notificationSubscription.Disposed += Subscription_Disposed;

                _subscriptions.Add(notificationSubscription);
                return (IDisposable)notificationSubscription;
            });
        }

        /// <summary>
        /// Attempts to change the connection state to error, and raises the <see cref="ConnectionStateChanged"/> event if done successfully.
        /// </summary>
        /// <remarks>
        /// This method has no real function, but is here for API compliance.
        /// Notifications aren't processed by an outside source, so there's no reason to trigger an error.
        /// </remarks>
        /// <inheritdoc/>
        public void ChangeConnectionStateToError(string errorMessage)
        {
        }
    }
}
