// Stands in for the RabbitAdvancedBus of the older EasyNetQ API: one connection (kept up by
// RabbitMQ.Client's automatic recovery, and retried while it can't be opened), a channel for
// topology calls, a channel for publishing (with publisher confirms when configured) and a channel
// per consumer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EasyNetQ.Logging;
using EasyNetQ.Topology;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace EasyNetQ
{
    internal sealed class RabbitAdvancedBus : IAdvancedBus
    {
        private const string LoggerName = "EasyNetQ.RabbitAdvancedBus";
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(5);

        private readonly ConnectionConfiguration _configuration;
        private readonly ISerializer _serializer;
        private readonly object _connectionLock = new object();
        private readonly object _topologyLock = new object();
        private readonly object _publishLock = new object();
        private readonly List<ConsumerRegistration> _consumers = new List<ConsumerRegistration>();

        private IConnection _connection;
        private IModel _topologyModel;
        private IModel _publishModel;
        private Timer _retryTimer;
        private volatile bool _disposed;

        internal RabbitAdvancedBus(ConnectionConfiguration configuration, ISerializer serializer)
        {
            _configuration = configuration;
            _serializer = serializer;

            if (!TryConnect())
                _retryTimer = new Timer(_ => RetryConnect(), null, RetryInterval, RetryInterval);
        }

        public bool IsConnected
        {
            get
            {
                var connection = _connection;
                return !_disposed && connection != null && connection.IsOpen;
            }
        }

        public event EventHandler Connected;

        public event EventHandler Disconnected;

        public event EventHandler<ConnectionBlockedEventArgs> Blocked;

        public event EventHandler Unblocked;

        #region Connection

        private bool TryConnect()
        {
            lock (_connectionLock)
            {
                if (_disposed)
                    return true;

                if (_connection != null)
                    return true;

                Exception lastError = null;
                foreach (var host in _configuration.Hosts ?? new List<HostConfiguration>())
                {
                    try
                    {
                        var factory = CreateFactory(host);
                        var connection = string.IsNullOrEmpty(_configuration.Name)
                            ? factory.CreateConnection()
                            : factory.CreateConnection(_configuration.Name);

                        connection.ConnectionShutdown += OnConnectionShutdown;
                        connection.ConnectionBlocked += OnConnectionBlocked;
                        connection.ConnectionUnblocked += OnConnectionUnblocked;
                        if (connection is IAutorecoveringConnection recovering)
                            recovering.RecoverySucceeded += OnRecoverySucceeded;

                        _connection = connection;
                        LogProvider.Write(LoggerName, LogLevel.Info, $"Connected to RabbitMQ at {host.Host}:{PortOf(host)}/{_configuration.VirtualHost}.");
                        break;
                    }
                    catch (Exception e)
                    {
                        lastError = e;
                        LogProvider.Write(LoggerName, LogLevel.Error, $"Connecting to RabbitMQ at {host.Host}:{PortOf(host)} failed.", e);
                    }
                }

                if (_connection == null)
                {
                    if (lastError == null)
                        LogProvider.Write(LoggerName, LogLevel.Error, "No RabbitMQ host is configured.");
                    return false;
                }
            }

            Connected?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void RetryConnect()
        {
            if (TryConnect())
            {
                _retryTimer?.Dispose();
                _retryTimer = null;
            }
        }

        private ushort PortOf(HostConfiguration host) => host.Port != 0 ? host.Port : _configuration.Port;

        private ConnectionFactory CreateFactory(HostConfiguration host)
        {
            var factory = new ConnectionFactory
            {
                HostName = host.Host,
                Port = PortOf(host),
                VirtualHost = _configuration.VirtualHost,
                UserName = _configuration.UserName,
                Password = _configuration.Password,
                RequestedHeartbeat = TimeSpan.FromSeconds(_configuration.RequestedHeartbeat),
                RequestedConnectionTimeout = TimeSpan.FromSeconds(_configuration.Timeout),
                AutomaticRecoveryEnabled = true,
                // The bus's users declare their topology again on Connected.
                TopologyRecoveryEnabled = false,
                NetworkRecoveryInterval = RetryInterval,
                Ssl = host.Ssl,
            };

            if (_configuration.AuthMechanisms != null && _configuration.AuthMechanisms.Count > 0)
                factory.AuthMechanisms = _configuration.AuthMechanisms.ToList();

            return factory;
        }

        private void OnConnectionShutdown(object sender, ShutdownEventArgs e)
        {
            if (_disposed)
                return;

            LogProvider.Write(LoggerName, LogLevel.Warn, $"The RabbitMQ connection was closed: {e.ReplyText}");
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private void OnRecoverySucceeded(object sender, EventArgs e)
        {
            if (_disposed)
                return;

            LogProvider.Write(LoggerName, LogLevel.Info, "The RabbitMQ connection was recovered.");
            Connected?.Invoke(this, EventArgs.Empty);
        }

        private void OnConnectionBlocked(object sender, ConnectionBlockedEventArgs e)
        {
            Blocked?.Invoke(this, e);
        }

        private void OnConnectionUnblocked(object sender, EventArgs e)
        {
            Unblocked?.Invoke(this, e);
        }

        private IConnection GetOpenConnection()
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(RabbitAdvancedBus));

            var connection = _connection;
            if (connection == null || !connection.IsOpen)
                throw new InvalidOperationException("The bus is not connected to RabbitMQ.");

            return connection;
        }

        #endregion

        #region Topology

        private T OnTopologyModel<T>(Func<IModel, T> action)
        {
            lock (_topologyLock)
            {
                var connection = GetOpenConnection();
                if (_topologyModel == null || _topologyModel.IsClosed)
                    _topologyModel = connection.CreateModel();

                return action(_topologyModel);
            }
        }

        public IExchange ExchangeDeclare(string name, string type, bool passive = false, bool durable = true, bool autoDelete = false)
        {
            return OnTopologyModel(model =>
            {
                if (passive)
                    model.ExchangeDeclarePassive(name);
                else
                    model.ExchangeDeclare(name, type, durable, autoDelete, null);

                return (IExchange)new Exchange(name, type);
            });
        }

        public Task<IExchange> ExchangeDeclareAsync(string name, string type, bool passive = false, bool durable = true, bool autoDelete = false)
        {
            return Run(() => ExchangeDeclare(name, type, passive, durable, autoDelete));
        }

        public void ExchangeDelete(IExchange exchange, bool ifUnused = false)
        {
            OnTopologyModel(model =>
            {
                model.ExchangeDelete(exchange.Name, ifUnused);
                return true;
            });
        }

        public Task<IQueue> QueueDeclareAsync(string name, bool passive = false, bool durable = true, bool exclusive = false, bool autoDelete = false, int? perQueueMessageTtl = null, int? expires = null)
        {
            return Run(() => OnTopologyModel(model =>
            {
                if (passive)
                {
                    model.QueueDeclarePassive(name);
                }
                else
                {
                    var arguments = new Dictionary<string, object>();
                    if (perQueueMessageTtl.HasValue)
                        arguments["x-message-ttl"] = perQueueMessageTtl.Value;
                    if (expires.HasValue)
                        arguments["x-expires"] = expires.Value;

                    model.QueueDeclare(name, durable, exclusive, autoDelete, arguments);
                }

                return (IQueue)new Queue(name);
            }));
        }

        public void QueueDelete(IQueue queue, bool ifUnused = false, bool ifEmpty = false)
        {
            OnTopologyModel(model => model.QueueDelete(queue.Name, ifUnused, ifEmpty));
        }

        public IBinding Bind(IExchange exchange, IQueue queue, string routingKey)
        {
            return OnTopologyModel(model =>
            {
                model.QueueBind(queue.Name, exchange.Name, routingKey, null);
                return (IBinding)new Binding(exchange, queue, routingKey);
            });
        }

        public Task<IBinding> BindAsync(IExchange exchange, IQueue queue, string routingKey)
        {
            return Run(() => Bind(exchange, queue, routingKey));
        }

        public void BindingDelete(IBinding binding)
        {
            OnTopologyModel(model =>
            {
                model.QueueUnbind(binding.Queue.Name, binding.Exchange.Name, binding.RoutingKey, null);
                return true;
            });
        }

        private static Task<T> Run<T>(Func<T> action)
        {
            try
            {
                return Task.FromResult(action());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        #endregion

        #region Publish

        public void Publish<T>(IExchange exchange, string routingKey, bool mandatory, IMessage<T> message) where T : class
        {
            if (exchange == null)
                throw new ArgumentNullException(nameof(exchange));
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            var messageType = message.MessageType ?? typeof(T);
            var body = _serializer.MessageToBytes(messageType, message.GetBody());
            var source = message.Properties ?? new MessageProperties();

            lock (_publishLock)
            {
                var connection = GetOpenConnection();
                if (_publishModel == null || _publishModel.IsClosed)
                {
                    _publishModel = connection.CreateModel();
                    if (_configuration.PublisherConfirms)
                        _publishModel.ConfirmSelect();
                    _publishModel.BasicReturn += (sender, args) =>
                        LogProvider.Write(LoggerName, LogLevel.Warn, $"Message with routing key {args.RoutingKey} was returned by exchange {args.Exchange}: {args.ReplyText}");
                }

                var properties = _publishModel.CreateBasicProperties();
                properties.Type = TypeNames.Serialize(messageType);
                properties.DeliveryMode = source.DeliveryMode == 0 ? (byte)2 : source.DeliveryMode;
                properties.CorrelationId = string.IsNullOrEmpty(source.CorrelationId) ? Guid.NewGuid().ToString() : source.CorrelationId;
                if (!string.IsNullOrEmpty(source.MessageId))
                    properties.MessageId = source.MessageId;
                if (!string.IsNullOrEmpty(source.ContentType))
                    properties.ContentType = source.ContentType;
                if (source.Headers != null && source.Headers.Count > 0)
                    properties.Headers = new Dictionary<string, object>(source.Headers);

                _publishModel.BasicPublish(exchange.Name, routingKey, mandatory, properties, body);

                if (_configuration.PublisherConfirms)
                    _publishModel.WaitForConfirmsOrDie(TimeSpan.FromSeconds(Math.Max((int)_configuration.Timeout, 1)));
            }
        }

        public Task PublishAsync<T>(IExchange exchange, string routingKey, bool mandatory, IMessage<T> message) where T : class
        {
            return Run(() =>
            {
                Publish(exchange, routingKey, mandatory, message);
                return true;
            });
        }

        #endregion

        #region Consume

        public IDisposable Consume<T>(IQueue queue, Func<IMessage<T>, MessageReceivedInfo, Task> onMessage) where T : class
        {
            if (queue == null)
                throw new ArgumentNullException(nameof(queue));
            if (onMessage == null)
                throw new ArgumentNullException(nameof(onMessage));

            var channel = GetOpenConnection().CreateModel();
            // Prefetch is fixed at 50 in this stub, while EasyNetQ takes it from the configured
            // PrefetchCount.
            channel.BasicQos(0, 50, false);

            var registration = new ConsumerRegistration(this, channel);
            var consumer = new EventingBasicConsumer(channel);
            consumer.Received += (sender, args) => registration.Deliver(args, queue, onMessage, _serializer);
            registration.ConsumerTag = channel.BasicConsume(queue.Name, false, consumer);

            lock (_consumers)
                _consumers.Add(registration);

            return registration;
        }

        private sealed class ConsumerRegistration : IDisposable
        {
            private readonly RabbitAdvancedBus _bus;
            private readonly IModel _channel;
            private readonly object _channelLock = new object();
            private bool _disposed;

            internal ConsumerRegistration(RabbitAdvancedBus bus, IModel channel)
            {
                _bus = bus;
                _channel = channel;
            }

            internal string ConsumerTag { get; set; }

            internal void Deliver<T>(BasicDeliverEventArgs args, IQueue queue, Func<IMessage<T>, MessageReceivedInfo, Task> onMessage, ISerializer serializer) where T : class
            {
                Task handling;
                try
                {
                    var properties = ToMessageProperties(args.BasicProperties);
                    var messageType = TypeNames.Deserialize(properties.Type) ?? typeof(T);
                    if (!typeof(T).IsAssignableFrom(messageType))
                    {
                        LogProvider.Write(LoggerName, LogLevel.Warn, $"A message of type {properties.Type} on queue {queue.Name} is no {typeof(T)} and is dropped.");
                        Acknowledge(args.DeliveryTag);
                        return;
                    }

                    var body = (T)serializer.BytesToMessage(messageType, args.Body.ToArray());
                    var message = new Message<T>(body, properties, messageType);
                    var info = new MessageReceivedInfo(args.ConsumerTag, args.DeliveryTag, args.Redelivered, args.Exchange, args.RoutingKey, queue.Name);
                    handling = onMessage(message, info) ?? Task.CompletedTask;
                }
                catch (Exception e)
                {
                    // A message whose handling throws is only logged and acknowledged in this
                    // stub, while EasyNetQ's default error strategy also publishes it to its error
                    // queue.
                    LogProvider.Write(LoggerName, LogLevel.Error, $"A message on queue {queue.Name} could not be handled and is dropped.", e);
                    Acknowledge(args.DeliveryTag);
                    return;
                }

                handling.ContinueWith(task =>
                {
                    // A faulted handler task is likewise only logged before the ack in this stub,
                    // while EasyNetQ passes it to its consumer error strategy.
                    if (task.IsFaulted)
                        LogProvider.Write(LoggerName, LogLevel.Error, $"Handling a message on queue {queue.Name} failed.", task.Exception);

                    Acknowledge(args.DeliveryTag);
                }, TaskContinuationOptions.ExecuteSynchronously);
            }

            private void Acknowledge(ulong deliveryTag)
            {
                lock (_channelLock)
                {
                    try
                    {
                        if (!_disposed && _channel.IsOpen)
                            _channel.BasicAck(deliveryTag, false);
                    }
                    catch (Exception e)
                    {
                        LogProvider.Write(LoggerName, LogLevel.Warn, "Acknowledging a message failed.", e);
                    }
                }
            }

            public void Dispose()
            {
                lock (_channelLock)
                {
                    if (_disposed)
                        return;

                    _disposed = true;
                    try
                    {
                        if (_channel.IsOpen)
                        {
                            if (ConsumerTag != null)
                                _channel.BasicCancel(ConsumerTag);
                            _channel.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        LogProvider.Write(LoggerName, LogLevel.Debug, "Closing a consumer channel failed.", e);
                    }
                    finally
                    {
                        _channel.Dispose();
                    }
                }

                lock (_bus._consumers)
                    _bus._consumers.Remove(this);
            }
        }

        private static MessageProperties ToMessageProperties(IBasicProperties properties)
        {
            var result = new MessageProperties();
            if (properties == null)
                return result;

            result.Type = properties.IsTypePresent() ? properties.Type : null;
            result.ContentType = properties.IsContentTypePresent() ? properties.ContentType : null;
            result.CorrelationId = properties.IsCorrelationIdPresent() ? properties.CorrelationId : null;
            result.MessageId = properties.IsMessageIdPresent() ? properties.MessageId : null;
            result.DeliveryMode = properties.IsDeliveryModePresent() ? properties.DeliveryMode : (byte)0;
            result.Headers = properties.IsHeadersPresent() && properties.Headers != null
                ? new Dictionary<string, object>(properties.Headers)
                : new Dictionary<string, object>();
            return result;
        }

        #endregion

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _retryTimer?.Dispose();
            _retryTimer = null;

            List<ConsumerRegistration> consumers;
            lock (_consumers)
                consumers = _consumers.ToList();
            foreach (var consumer in consumers)
                consumer.Dispose();

            lock (_connectionLock)
            {
                CloseQuietly(_publishModel);
                CloseQuietly(_topologyModel);
                _publishModel = null;
                _topologyModel = null;

                if (_connection != null)
                {
                    try
                    {
                        if (_connection.IsOpen)
                            _connection.Close(TimeSpan.FromSeconds(5));
                    }
                    catch (Exception e)
                    {
                        LogProvider.Write(LoggerName, LogLevel.Debug, "Closing the connection failed.", e);
                    }

                    _connection.Dispose();
                    _connection = null;
                }
            }
        }

        private static void CloseQuietly(IModel model)
        {
            if (model == null)
                return;

            try
            {
                if (model.IsOpen)
                    model.Close();
                model.Dispose();
            }
            catch (Exception)
            {
                // The channel is gone either way.
            }
        }
    }

    /// <summary>
    /// Message type names as they travel in the AMQP type property: "Full.Type.Name:AssemblyName".
    /// </summary>
    internal static class TypeNames
    {
        internal static string Serialize(Type type)
        {
            return type.FullName + ":" + type.Assembly.GetName().Name;
        }

        internal static Type Deserialize(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;

            var separator = typeName.LastIndexOf(':');
            if (separator <= 0)
                return Type.GetType(typeName, false);

            var fullName = typeName.Substring(0, separator);
            var assemblyName = typeName.Substring(separator + 1);

            var type = Type.GetType(fullName + ", " + assemblyName, false);
            if (type != null)
                return type;

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name != assemblyName)
                    continue;

                type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }

            return null;
        }
    }
}
