/*
 * Binds a RabbitMQ exchange to a queue through an EasyNetQ advanced bus, using a routing key built
 * from a message-type token, a category and a patient token, and passes matching incoming
 * notifications to a callback. Bind or BindAsync first deletes any earlier binding, so calling
 * either again replaces the binding. Unbind removes it through the bus stored at bind time.
 * Dispose unbinds and then raises Disposed. Both Invoke overloads run the callback inside a
 * TimeoutMonitor and log exceptions instead of rethrowing them.
 */
namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Services.Notifications.Contract;
    using EasyNetQ;
    using EasyNetQ.Topology;
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using VelnoLin.Tools.Extensions;

    public class RabbitMqSubscription : IDisposable
    {
        /// <summary>
        /// Current binding, or null when unbound; it is cleared only after BindingDelete succeeds.
        /// </summary>
        private IBinding _binding;
        protected IAdvancedBus _bus;
        private readonly Action<string, INotification, Guid?, NotificationScopeSelection?, string> _callback;
        /// <summary>
        /// Null means every message type is accepted in Invoke and the routing key uses the "*"
        /// type token.
        /// </summary>
        protected Type _subscriptionType = null;
        protected string _category;
        protected Guid? _patientGuid;
        protected ILogger _logger;

        internal RabbitMqSubscription(ILogger logger, Type subscriptionType, string category, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            _logger = logger;
            _callback = callback;
            _subscriptionType = subscriptionType;
            _category = category;
            _patientGuid = patientGuid;
        }

        /// <summary>
        /// A failed delete of the old binding is only logged, and the field is then overwritten by
        /// the new binding. The old binding is deleted through the new bus argument, before the
        /// null checks run.
        /// </summary>
        internal virtual async Task BindAsync(IAdvancedBus bus, IExchange exchange, IQueue queue)
        {
            if (_binding != null)
            {
                try
                {
                    bus.BindingDelete(_binding);
                    _binding = null;
                }
                catch (Exception error)
                {
                    _logger.Error(error);
                }
            }

            if (bus == null)
                throw new ArgumentNullException("bus");

            if (exchange == null)
                throw new ArgumentNullException("exchange");

            if (queue == null)
                throw new ArgumentNullException("queue");

            // Stored so that Unbind later deletes the binding through the same bus that created
            // it.
            _bus = bus;

            // For example, a null type, category "Lab" and any patient give "*.Lab." followed by
            // the patient token.
            var routingKey = GetRoutingKey(_subscriptionType, _category, _patientGuid);

            _logger.Debug("Bind exchange " + exchange.Name + " to queue " + queue.Name + " with routing key " + routingKey + ".");

            _binding = await _bus.BindAsync(exchange, queue, routingKey).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous counterpart of BindAsync, without its argument null checks.
        /// </summary>
        internal virtual void Bind(IAdvancedBus bus, IExchange exchange, IQueue queue)
        {
            if (_binding != null)
            {
                try
                {
                    bus.BindingDelete(_binding);
                    _binding = null;
                }
                catch (Exception error)
                {
                    _logger.Error(error);
                }
            }

            _bus = bus;

            var routingKey = GetRoutingKey(_subscriptionType, _category, _patientGuid);

            _logger.Debug("Bind exchange " + exchange.Name + " to queue " + queue.Name + " with routing key " + routingKey + ".");

            _binding = _bus.Bind(exchange, queue, routingKey);
        }

        /// <summary>
        /// Does nothing if never bound. If the delete fails, _binding is kept, so a later call can
        /// try again.
        /// </summary>
        internal virtual void Unbind()
        {
            if (_bus != null)
            {
                if (_binding != null)
                {
                    _logger.Debug("Unbind " + _binding.Exchange.Name + " from routing key " + _binding.RoutingKey + ".");

                    try
                    {
                        _bus.BindingDelete(_binding);
                        _binding = null;
                    }
                    catch (Exception error)
                    {
                        _logger.Error(error);
                    }
                }
            }
        }

        internal void Invoke(IMessage<INotification> message, string category)
        {
            try
            {
                using (new TimeoutMonitor("Processing of " + message.MessageType.Name, 200))
                {
                    // Accept every message when no type is set. Otherwise the type must match
                    // exactly, and the category must match or the subscription category must be
                    // "*". For example, a subscription for type T with category "*" passes T in
                    // any category but rejects subclasses of T.
                    if ((_subscriptionType == null) || ((message.MessageType == _subscriptionType) && ((_category == category) || (_category == "*"))))
                    {
                        Guid? trackingId = null;
                        NotificationScopeSelection? scopeSelection = null;
                        string clientIdSender = string.Empty;

                        // Each header is optional; a missing one leaves null, or an empty string
                        // for the sender.
                        if (message?.Properties?.Headers != null)
                        {
                            if (message.Properties.Headers.ContainsKey("TrackingId"))
                                trackingId = new Guid((byte[])message.Properties.Headers["TrackingId"]);

                            if (message.Properties.Headers.ContainsKey("ScopeSelection"))
                                scopeSelection = (NotificationScopeSelection)message.Properties.Headers["ScopeSelection"];

                            if (message.Properties.Headers.ContainsKey("ClientIdSender"))
                            {
                                var buff = (byte[])message.Properties.Headers["ClientIdSender"];
                                // The sender id is sent as UTF-8 bytes.
                                clientIdSender = Encoding.UTF8.GetString(buff, 0, buff.Length);
                            }
                        }
                        _callback?.Invoke(category, message.Body, trackingId, scopeSelection, clientIdSender);
                    }
                }
            }
            catch (Exception error)
            {
                // Errors from reading headers or from the callback are logged and not rethrown.
                _logger.Error(error);
            }
        }

        /// <summary>
        /// Takes an already decoded notification and applies no type or category filtering.
        /// </summary>
        internal void Invoke(string category, INotification notification, Guid? trackingId, NotificationScopeSelection? scopeSelection, string clientIdSender)
        {
            try
            {
                using (new TimeoutMonitor("Processing of " + notification.GetType().Name, 200))
                {
                    _callback?.Invoke(category, notification, trackingId, scopeSelection, clientIdSender);
                }
            }
            catch (Exception error)
            {
                _logger.Error(error);
            }
        }

        public void Dispose()
        {
            Unbind();
            RaiseDisposed();
        }

        internal event EventHandler Disposed;

        protected void RaiseDisposed()
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a null dereference.
            EventHandler handler = Disposed;

            handler?.Invoke(this, new EventArgs());
        }

        public static string GetRoutingKey(Type subscriptionType, string category, Guid? patientGuid)
        {
            var messageToken = "*";
            if (subscriptionType != null)
                messageToken = RoutingKeyHelper.GetRoutingKeyTokenFromType(subscriptionType);

            // Key format is type.category.patient; "*" matches exactly one dot-separated word in
            // topic routing.
            return messageToken + "." + category + "." + RoutingKeyHelper.GetPatientToken(patientGuid);
        }

        public static string GetRoutingKey(string clientId, Type subscriptionType, string category, Guid? patientGuid)
        {
            var messageToken = "*";
            if (subscriptionType != null)
                messageToken = RoutingKeyHelper.GetRoutingKeyTokenFromType(subscriptionType);

            // Same key prefixed with the upper-cased client id; a null clientId throws.
            return clientId.ToUpper() + "." + messageToken + "." + category + "." + RoutingKeyHelper.GetPatientToken(patientGuid);
        }
    }
}
