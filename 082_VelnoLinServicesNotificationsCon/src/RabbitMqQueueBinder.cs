using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EasyNetQ;
using EasyNetQ.DI;
using EasyNetQ.Topology;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    /// <summary>
    /// Manages a client-specific queue on a RabbitMq broker, which has to be bound to more than one exchange.
    /// </summary>
    internal class RabbitMqQueueBinder : IDisposable
    {
        protected IExchange? _exchange;
        protected IQueue? _queue;
        protected IDisposable? _consumption; // of type EasyNetQ.Consumer.IConsumerRegistration
        protected IAdvancedBus? _bus;
        protected List<RabbitMqSubscription> _subscriptions;

        private string _purpose;
        protected string _clientId;
        private readonly string _queueName;
        private readonly object _lock;
        protected readonly ILogger _logger;
        private int? _queueExpires;

        private ulong _lastDeliverTag;

        private bool disposedValue;

        /// <summary>
        /// Nothing touches the broker here; the queue is only declared in ConnectAsync.
        /// </summary>
        internal RabbitMqQueueBinder(ILogger logger, string clientId, string purpose, int? queueExpires)
        {
            _logger = logger;
            _purpose = purpose;
            _clientId = clientId;
            _queueExpires = queueExpires;
            _queueName = GetQueueName(clientId, purpose);
            _subscriptions = new List<RabbitMqSubscription>();
            _lock = new object();
            _lastDeliverTag = 0;
        }

        /// <summary>
        /// Recreates the binder in a state which may be considered the internal state before disconnecting.
        /// </summary>
        /// <param name="bus">passed to <see cref="ConnectAsync"/></param>
        /// <param name="cancellationToken"></param>
        /// <returns><see cref="Task"/> which represents the operation.</returns>
        internal async Task ConnectAsync(IAdvancedBus bus, IExchange exchange, CancellationToken cancellationToken)
        {
            _bus = bus;
            _exchange = exchange;

            // The previous consumer is released before consuming again, so one queue never feeds
            // two consumers and the tag comparison restarts with the new channel.
            if (_consumption != null)
            {
                _consumption.Dispose();
                _consumption = null;
                _lastDeliverTag = 0;
            }

            _queue = await _bus.QueueDeclareAsync(_queueName, false, false, false, false, expires: _queueExpires).ConfigureAwait(false);

            List<RabbitMqSubscription> subscriptions = new List<RabbitMqSubscription>();

            // Starting the consumer and taking the snapshot under one lock means a subscription
            // added concurrently is either in this snapshot or sees _consumption set and binds
            // itself.
            lock (_lock)
            {
                _consumption = _bus.Consume<INotification>(_queue, OnMessageReceived);

                //Make a copy of the list in case subscriptions are disposed while binding the queue in another thread
                subscriptions.AddRange(_subscriptions);
            }

            // Binding happens outside the lock because it awaits the broker.
            foreach (var subscription in subscriptions)
                await subscription.BindAsync(_bus, _exchange, _queue).ConfigureAwait(false);
        }

        /// <summary>
        /// The returned object is the subscription itself; disposing it removes it from this binder
        /// through the Disposed event.
        /// </summary>
        internal virtual async Task<IDisposable> SubscribeAsync(Type subscriptionType, string category, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback, CancellationToken cancellationToken)
        {
            RabbitMqSubscription subscription = CreateSubscription(subscriptionType, category, patientGuid, callback);
            subscription.Disposed += Subscription_Disposed;

            bool queueReady;

            lock (_lock)
            {
                _subscriptions.Add(subscription);
                // Read under the same lock as the Add, so this decision lines up with
                // ConnectAsync's snapshot.
                queueReady = _consumption != null && _bus!.IsConnected;
            }

            //Add tag only if connection is already established. If connection is not established, it
            //doesn't matter, because then on ConnectAsync the tag will be added.
            if (queueReady)
            {
                // If this throws, the subscription stays registered and is bound on the next
                // ConnectAsync.
                cancellationToken.ThrowIfCancellationRequested();
                await subscription.BindAsync(_bus!, _exchange!, _queue!).ConfigureAwait(false);
            }

            return subscription;
        }

        internal virtual async Task<IDisposable> SubscribeAsync(Type subscriptionType, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback, CancellationToken cancellationToken)
        {
            //allow all categories
            RabbitMqSubscription subscription = CreateSubscription(subscriptionType, "*", patientGuid, callback);
            subscription.Disposed += Subscription_Disposed;

            lock (_lock)
                _subscriptions.Add(subscription);

            //Add tag only if connection is already established. If connection is not established, it
            //doesn't matter, because then on ConnectAsync the tag will be added.
            if (_consumption != null && _bus!.IsConnected)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await subscription.BindAsync(_bus!, _exchange!, _queue!).ConfigureAwait(false);
            }

            return subscription;
        }

        internal virtual IDisposable Subscribe(Type subscriptionType, string category, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            RabbitMqSubscription subscription = CreateSubscription(subscriptionType, category, patientGuid, callback);
            subscription.Disposed += Subscription_Disposed;
            bool queueReady;

            lock (_lock)
            {
                _subscriptions.Add(subscription);
                queueReady = _consumption != null && _bus!.IsConnected;
            }

            //Add tag only if connection is already established. If connection is not established, it
            //doesn't matter, because then on ConnectAsync the tag will be added.
            if (queueReady)
                subscription.Bind(_bus!, _exchange!, _queue!);

            return subscription;
        }

        internal virtual IDisposable Subscribe(Type subscriptionType, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            //allow all categories
            RabbitMqSubscription subscription = CreateSubscription(subscriptionType, "*", patientGuid, callback);
            subscription.Disposed += Subscription_Disposed;

            lock (_lock)
                _subscriptions.Add(subscription);
            
            if (_consumption != null && _bus!.IsConnected)
                //Add tag only if connection is already established. If connection is not established, it
                //doesn't matter, because then on ConnectAsync the tag will be added.
                subscription.Bind(_bus!, _exchange!, _queue!);

            return subscription;
        }

        protected void Subscription_Disposed(object? sender, EventArgs e)
        {
            // The sender is expected to be a RabbitMqSubscription raising its Disposed event;
            // unhooking here stops a second removal.
            RabbitMqSubscription? sub = sender as RabbitMqSubscription;

            lock (_lock)
            {
                sub!.Disposed -= Subscription_Disposed;
                _subscriptions.Remove(sub);
            }
        }

        private string GetQueueName(string clientId, string purpose)
        {
            // A fixed name per client and purpose lets a reconnect declare the same queue again,
            // e.g. clientId "A" and purpose "B" give "A_B_Queue".
            return $"{clientId}_{purpose}_Queue";
        }

        private Task OnMessageReceived(IMessage<INotification> message, MessageReceivedInfo info)
        {
            //Get sender info
            string sender = string.Empty;
            if (message.Properties.Headers.ContainsKey("ClientIdSender")) //It should always contain the sender!
            {
                // The header value arrives as raw bytes and is decoded as UTF-8; the sender stays
                // empty when the header is absent.
                byte[] data = (byte[]) message.Properties.Headers["ClientIdSender"];
                sender = Encoding.UTF8.GetString(data, 0, data.Length);
            }

            //Log received notification
            _logger.Debug($"received message: {message.Body.GetType()} with routing key: {info.RoutingKey}," +
                $" sequence number {info.DeliverTag} from {sender}");

            //Since we are monitoring one queue for multiple exchanges (multitenancy), the arrived notifications may be
            //considered resent. Therefore, for each notification, the delivery number is checked whether it is
            //not greater than the last one handled.
            if (info.DeliverTag <= _lastDeliverTag)
            {
                _logger.Debug($"Ignore redelivered notification {info.DeliverTag}.");
                return Task.CompletedTask;
            }
                
            // Delivery tags are per channel and count up from 1, which is why this value is reset
            // to 0 whenever the consumer is replaced or disposed; otherwise the first deliveries
            // on a new channel would be dropped as redelivered.
            _lastDeliverTag = info.DeliverTag;

            //Call subscriptions' callback on new thread to return control to RabbitMQ
            List<RabbitMqSubscription> subscriptions = new List<RabbitMqSubscription>();

            // Callbacks run on a copy so a subscription disposed during dispatch cannot change the
            // list being iterated.
            lock (_lock)
                subscriptions.AddRange(_subscriptions);

            //get category from routing key
            string category = RoutingKeyHelper.GetCategoryFromRoutingKey(info.RoutingKey);

            // Dispatch is not awaited, so the consumer handler returns at once and a slow callback
            // does not hold up the next delivery.
            var dispatchTask = Task.Run(() => subscriptions.ForEach(subscription => subscription.Invoke(message, category)));
            dispatchTask.RunObserved(false);

            return Task.CompletedTask;
        }

        protected virtual RabbitMqSubscription CreateSubscription(Type subscriptionType, string category, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            return new RabbitMqSubscription(_logger, subscriptionType, category, patientGuid, callback);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The flag is set first, so repeated Dispose calls do nothing.
                disposedValue = true;
                if (disposing)
                {
                    if (_consumption != null)
                    {
                        _consumption.Dispose();
                        _lastDeliverTag = 0;
                    }

                    if (_bus != null && _queue != null)
                    {
                        // Deleting the queue ends the broker side of this binder; clearing _bus
                        // and _queue keeps a later Dispose from deleting again.
                        _bus.QueueDelete(_queue, false, false);

                        _queue = null;
                        _bus = null;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
