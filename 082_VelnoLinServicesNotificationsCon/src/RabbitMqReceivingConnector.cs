using EasyNetQ;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using System;
using System.Configuration;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    /// <summary>
    /// Object wrapper for the rabbitmq receiver connector.
    /// </summary>
    public class RabbitMqReceivingConnector : IReceivingConnector
    {
        private RabbitMqQueueBinder _useCaseBinder;
        private RabbitMqQueueBinder _crudBinder;
        private RabbitMqQueueBinder _infosBinder;
        private RabbitMqQueueBinder _locksBinder;
        private RabbitMqQueueBinder _reliableBinder;

        private readonly RabbitMqConnector _connector;
        private readonly ILogger _logger;
        private readonly int _queueExpires;
        private readonly string _hostName;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="loggerService">The logger.</param>
        /// <param name="connector">The connector for actions that are common for sending and receiving.</param>
        public RabbitMqReceivingConnector(
            ILoggerService loggerService,
            RabbitMqConnector connector)
        {
            // The logger is obtained for the runtime type, so a derived class logs under its own
            // name.
            _logger = loggerService.GetLogger(GetType());
            _connector = connector;

            // Read once at construction, so configuration changes made later do not reach this
            // instance.
            NotificationConfigurationSection configurationSection = (NotificationConfigurationSection)ConfigurationManager.GetSection(NotificationConfigurationSection.SectionName);

            // Fails construction outright rather than running with defaults when the whole section
            // is missing.
            if (configurationSection == null)
                throw new InvalidOperationException("There is no NotificationConfiguration configuration section in the app.config.");

            // Falls back to 60000 when the section has no QueueExpires element. Every binder gets
            // this same value in CreateBinders.
            _queueExpires = configurationSection.QueueExpires?.Value ?? 60000;
            // The host name is passed to the addressed binders. By default it is the machine name,
            // so it differs per machine.
            _hostName = Environment.MachineName;
            // With DeleteExchangesOnDispose set to true, every instance uses the fixed
            // ServerAddressId instead of the machine name. All such instances then pass the same
            // host name to their binders.
            if (configurationSection.DeleteExchangesOnDispose?.Value == true)
                _hostName = ServerAddressId;
        }

        /// <summary>
        /// The client (sender) id. This id must be unique for every app instance.
        /// </summary>
        public string ClientId => _connector.ClientId;

        /// <summary>
        /// Address id to send the crud notification to.
        /// </summary>
        public string ServerAddressId => "S4_Server";

        /// <summary>
        /// Creates the binders. Must be called when all queues have been declared alread. Otherwise they will be ignored.
        /// </summary>
        public void CreateBinders()
        {
            // Each call replaces all five binders without disposing the previous ones.
            _useCaseBinder = new AdressedRabbitMqQueueBinder(_logger, ClientId, _hostName, "UseCase", _queueExpires);
            _crudBinder = new AdressedRabbitMqQueueBinder(_logger, ClientId, _hostName, "CRUD", _queueExpires);
            _infosBinder = new AdressedRabbitMqQueueBinder(_logger, ClientId, _hostName, "Infos", _queueExpires);
            // Locks is the only binder built as a plain RabbitMqQueueBinder, and it receives no
            // host name.
            _locksBinder = new RabbitMqQueueBinder(_logger, ClientId, "Locks", _queueExpires);
            _reliableBinder = new AdressedRabbitMqQueueBinder(_logger, ClientId, _hostName, "Reliable", _queueExpires);

            _logger.Info($"Topic binders with {ClientId} created.");
        }

        /// <summary>
        /// Connect the receiving connector.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task ConnectAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Connecting is accepted as well as Connected, so binders may begin connecting while
            // the broker link is still being established. Any other state throws before any binder
            // is touched.
            if (_connector.ConnectionState != ConnectionState.Connected && _connector.ConnectionState != ConnectionState.Connecting)
                throw new InvalidOperationException(string.Format("The rabbitmq connector is not connected. ConnectionState: {0}", _connector.ConnectionState));

            // CreateBinders must have run first, or these fields are null and this throws
            // NullReferenceException. Binders connect one after another, so if one fails or is
            // cancelled, the earlier ones stay connected and the later ones are never connected.
            await _useCaseBinder.ConnectAsync(_connector.Bus, _connector.UseCaseExchange, cancellationToken).ConfigureAwait(false);
            await _crudBinder.ConnectAsync(_connector.Bus, _connector.CrudExchange, cancellationToken).ConfigureAwait(false);
            await _infosBinder.ConnectAsync(_connector.Bus, _connector.InfosExchange, cancellationToken).ConfigureAwait(false);
            await _locksBinder.ConnectAsync(_connector.Bus, _connector.LocksExchange, cancellationToken).ConfigureAwait(false);
            // Only the Reliable binder uses ReliableBus; the other four share Bus.
            await _reliableBinder.ConnectAsync(_connector.ReliableBus, _connector.ReliableExchange, cancellationToken).ConfigureAwait(false);

            _logger.Info("Receiver connected to rabbitmq.");
        }

        /// <summary>
        /// Subscribes to a notification. Subscriptions are best disposed when not needed anymore, since they are refered to from the message broker and cleaning them up is crucial.
        /// </summary>
        /// <param name="context">Determines where the notification was sent.</param>
        /// <param name="subscriptionType">The notifications type to subscribe to. If the subscription is for a interface, all notifications which implement the interface will be received.</param>
        /// <param name="category">A notification category to subscribe to.</param>
        /// <param name="patientGuid">A specific patient guid to subscribe to.</param>
        /// <param name="callback">Callback to call when the notification has been sent.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The subscription object, keep alive as long as neccessary.</returns>
        public Task<IDisposable> SubscribeForNotificationsAsync(
            NotificationContext context,
            Type subscriptionType,
            string category,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback,
            System.Threading.CancellationToken cancellationToken)
            => GetBinder(context).SubscribeAsync(subscriptionType, category, patientGuid, callback, cancellationToken);

        /// <summary>
        /// Subscribes to a notification. Category is ignored here. Subscriptions are best disposed when not needed anymore, since they are refered to from the message broker and cleaning them up is crucial.
        /// </summary>
        /// <param name="context">Determines where the notification was sent.</param>
        /// <param name="subscriptionType">The notifications type to subscribe to. If the subscription is for a interface, all notifications which implement the interface will be received.</param>
        /// <param name="patientGuid">A specific patient guid to subscribe to.</param>
        /// <param name="callback">Callback to call when the notification has been sent.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The subscription object, keep alive as long as neccessary.</returns>
        public Task<IDisposable> SubscribeForNotificationsAsync(
            NotificationContext context,
            Type subscriptionType,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback,
            System.Threading.CancellationToken cancellationToken)
            => GetBinder(context).SubscribeAsync(subscriptionType, patientGuid, callback, cancellationToken);

        /// <summary>
        /// Subscribes to a notification. Subscriptions are best disposed when not needed anymore, since they are refered to from the message broker and cleaning them up is crucial.
        /// </summary>
        /// <param name="context">Determines where the notification was sent.</param>
        /// <param name="subscriptionType">The notifications type to subscribe to. If the subscription is for a interface, all notifications which implement the interface will be received.</param>
        /// <param name="category">A notification category to subscribe to.</param>
        /// <param name="patientGuid">A specific patient guid to subscribe to.</param>
        /// <param name="callback">Callback to call when the notification has been sent.</param>
        /// <returns>The subscription object, keep alive as long as neccessary.</returns>
        public IDisposable SubscribeForNotifications(
            NotificationContext context,
            Type subscriptionType,
            string category,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
            => GetBinder(context).Subscribe(subscriptionType, category, patientGuid, callback);

        /// <summary>
        /// Subscribes to a notification. Category is ignored here. Subscriptions are best disposed when not needed anymore, since they are refered to from the message broker and cleaning them up is crucial.
        /// </summary>
        /// <param name="context">Determines where the notification was sent.</param>
        /// <param name="subscriptionType">The notifications type to subscribe to. If the subscription is for a interface, all notifications which implement the interface will be received.</param>
        /// <param name="patientGuid">A specific patient guid to subscribe to.</param>
        /// <param name="callback">Callback to call when the notification has been sent.</param>
        /// <returns>The subscription object, keep alive as long as neccessary.</returns>
        public IDisposable SubscribeForNotifications(
            NotificationContext context,
            Type subscriptionType,
            Guid? patientGuid,
            Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
            => GetBinder(context).Subscribe(subscriptionType, patientGuid, callback);

        /// <summary>
        /// Returns null for every context if CreateBinders has not run, so the Subscribe callers
        /// then throw NullReferenceException.
        /// </summary>
        private RabbitMqQueueBinder GetBinder(NotificationContext context)
        {
            switch (context)
            {
                case NotificationContext.UseCase:
                    return _useCaseBinder;
                case NotificationContext.CRUD:
                    return _crudBinder;
                case NotificationContext.Locks:
                    return _locksBinder;
                case NotificationContext.Infos:
                    return _infosBinder;
                case NotificationContext.Reliable:
                    return _reliableBinder;
                // An undefined enum value, such as a cast integer, ends up here as an
                // ArgumentException instead of returning null.
                default:
                    throw new ArgumentException(string.Format("{0} has an invalid value {1}.", nameof(context), context));
            }
        }

        #region IDisposable Support

        private bool disposedValue = false;
        /// <summary>
        /// Disposes the instance.
        /// </summary>
        /// <param name="disposing">False: No resources used. True: All resources must be destroyed.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    try
                    {
                        // Only TimeoutException is caught. A timeout in one binder skips disposal
                        // of the binders after it in this sequence, yet all fields are still
                        // nulled below. Any other exception propagates before the fields are
                        // nulled and before disposedValue is set, so a later Dispose call runs
                        // this block again.
                        _crudBinder?.Dispose();
                        _infosBinder?.Dispose();
                        _locksBinder?.Dispose();
                        _useCaseBinder?.Dispose();
                        _reliableBinder?.Dispose();
                    }
                    catch (TimeoutException timeoutException)
                    {
                        _logger.Error(timeoutException);
                    }

                    // Nulling the fields makes a second pass harmless, because the
                    // null-conditional calls above then skip them.
                    _crudBinder = null;
                    _infosBinder = null;
                    _locksBinder = null;
                    _useCaseBinder = null;
                    _reliableBinder = null;
                }

                // Set even when disposing is false, so any later Dispose call does nothing.
                disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes the instance. Disposes all connection.
        /// </summary>
        public void Dispose()
        {
            // No finalizer is declared, so Dispose(false) is never called from within this class.
            Dispose(true);
        }
        #endregion
    }
}
