/*
 * Abstract base for a notification client. It sends registration of notification types and
 * migrators to a NotificationRegistry, and it reads connection state, error text and client id
 * from a connector that each subclass supplies through GetConnector. The connector exists only
 * after InitializeAsync, which creates it, subscribes to its state changes and awaits its
 * connection. Until then, the connection members return defaults or null. Dispose detaches and
 * disposes the connector, then disposes the registry, and nulls both. The unregister methods and
 * NotificationTypes check for the null registry, but the other registry calls do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Basic implementation of <see cref="INotificationManager"/>.
    /// This implementation is suitable for cases in which a notification client needs to register notification migrators 
    /// and types for notifications and receive notifications from the server.
    /// </summary>
    public abstract class NotificationManager : INotificationManager
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="registry">Notification registry used by this instance</param>
        protected NotificationManager(NotificationRegistry registry, ILoggerService loggerSvc)
        {
            _registry = registry;
            // The logger is keyed by GetType(), so it is named after the concrete subclass, not
            // this abstract base.
            _logger = loggerSvc.GetLogger(GetType());
            // The Guid is copied once here, and ClientGuid returns this copy for the lifetime of
            // the instance.
            _clientGuid = NotificationScope.GlobalInstanceGuid;
        }

        /// <summary>
        /// Defines the connector to be used
        /// </summary>
        /// <returns>Instance of the connector</returns>
        protected abstract IConnector GetConnector();

        /// <summary>
        /// Registry used by this instance
        /// </summary>
        internal NotificationRegistry _registry;

        /// <summary>
        /// Instance of the connector used by this instance.
        /// The connector is notification communication client.
        /// </summary>
        internal IConnector _connector;

        /// <summary>
        /// Internal field _clientGuid
        /// </summary>
        private Guid _clientGuid;

        /// <summary>
        /// Logger instance
        /// </summary>
        protected ILogger _logger;

        private void _connector_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs args)
        {
            // Re-raises the connector's event with this manager as sender, passing the connector's
            // arguments unchanged.
            ConnectionStateChanged?.Invoke(this, args);
        }

        /// <inheritdoc />
        public void RegisterNotificationType(TypeRegistrationRequest registrationRequest)
        {
            _registry.RegisterNotificationType(registrationRequest);
        }

        /// <inheritdoc />
        public bool CanRegisterNotificationType(NotificationContext context, Type notificationType)
        {
            // This is a static check on NotificationRegistry, so it does not depend on this
            // instance's registry and still answers after Dispose.
            return NotificationRegistry.CanRegisterNotificationType(context, notificationType);
        }

        /// <inheritdoc />
        public void RegisterNotificationType(Type type)
        {
            _registry.RegisterNotificationType(type);
        }

        /// <inheritdoc />
        public void RegisterMigrator(IMigrator migrator)
        {
            _registry.RegisterMigrator(migrator);
        }

        /// <inheritdoc />
        public void UnregisterNotificationType(Type type)
        {
            // After Dispose the registry is null, so unregistering becomes a no-op instead of
            // throwing.
            if (_registry == null)
                return;

            _registry.UnregisterNotificationType(type);
        }

        /// <inheritdoc />
        public void UnregisterMigrator(IMigrator migrator)
        {
            if (_registry == null)
                return;

            _registry.UnregisterMigrator(migrator);
        }

        /// <inheritdoc />
        public ConnectionState ConnectionState
        {
            get
            {
                // Before InitializeAsync or after Dispose there is no connector, so this reports
                // the enum value 0.
                if (_connector == null)
                    return 0;

                return _connector.ConnectionState;
            }
        }

        /// <inheritdoc />
        public string ErrorMessage
        {
            get
            {
                // Without a connector this returns an empty string, while ClientId returns null in
                // the same case.
                if (_connector == null)
                    return string.Empty;

                return _connector.ErrorMessage;
            }
        }

        /// <inheritdoc />
        public NotificationRegistry Registry => _registry;

        /// <inheritdoc />
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <inheritdoc />
        public void ClearRegistrations()
        {
            _registry.ClearRegistrations();
        }

        /// <inheritdoc />
        public bool IsNotificationTypeRegistered(NotificationContext context, Type notificationType)
        {
            return _registry.IsNotificationTypeRegistered(context, notificationType);
        }

        /// <inheritdoc />
        public bool IsNotificationTypeRegistered(Type notificationType)
        {
            return _registry.IsNotificationTypeRegistered(notificationType);
        }

        /// <inheritdoc />
        public IEnumerable<NotificationRegistryItem> GetRegistryItems(Type notificationType)
        {
            return _registry.GetRegistryItems(notificationType);
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            if (_connector != null)
            {
                // Unsubscribing before disposal stops state changes raised during connector
                // shutdown from reaching this manager's subscribers.
                _connector.ConnectionStateChanged -= _connector_ConnectionStateChanged;
                _connector.Dispose();
                _connector = null;
            }

            if (_registry != null)
            {
                _registry.Dispose();
                _registry = null;
            }
        }

        /// <inheritdoc />
        public async Task InitializeAsync(CancellationToken cancellationToken = default)
        {
            _connector = GetConnector();
            // The subscription is made before ConnectAsync so that state changes raised while
            // connecting are forwarded.
            _connector.ConnectionStateChanged += _connector_ConnectionStateChanged;

            await _connector.ConnectAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public IReadOnlyCollection<Type> NotificationTypes => _registry?.RegisteredNotificationTypes.ToList().AsReadOnly();

        /// <inheritdoc />
        public Guid ClientGuid => _clientGuid;

        /// <inheritdoc />
        public string ClientId => _connector?.ClientId;

        /// <inheritdoc />
        public void ChangeConnectionStateToError(string errorMessage)
        {
            // Does nothing before InitializeAsync or after Dispose, because no connector exists
            // then.
            _connector?.ChangeConnectionStateToError(errorMessage);
        }
    }
}
