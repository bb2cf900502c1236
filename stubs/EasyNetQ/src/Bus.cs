// Stands in for the bus of the older EasyNetQ API (RabbitHutch.CreateBus, IBus, IAdvancedBus with
// its topology, publish and consume calls). The AMQP work is done by RabbitMQ.Client.
using System;
using System.Threading.Tasks;
using EasyNetQ.DI;
using EasyNetQ.Topology;
using RabbitMQ.Client.Events;

namespace EasyNetQ
{
    public interface IBus : IDisposable
    {
        IAdvancedBus Advanced { get; }

        bool IsConnected { get; }
    }

    public interface IAdvancedBus : IDisposable
    {
        bool IsConnected { get; }

        event EventHandler Connected;

        event EventHandler Disconnected;

        event EventHandler<ConnectionBlockedEventArgs> Blocked;

        event EventHandler Unblocked;

        Task<IExchange> ExchangeDeclareAsync(string name, string type, bool passive = false, bool durable = true, bool autoDelete = false);

        IExchange ExchangeDeclare(string name, string type, bool passive = false, bool durable = true, bool autoDelete = false);

        void ExchangeDelete(IExchange exchange, bool ifUnused = false);

        Task<IQueue> QueueDeclareAsync(string name, bool passive = false, bool durable = true, bool exclusive = false, bool autoDelete = false, int? perQueueMessageTtl = null, int? expires = null);

        void QueueDelete(IQueue queue, bool ifUnused = false, bool ifEmpty = false);

        Task<IBinding> BindAsync(IExchange exchange, IQueue queue, string routingKey);

        IBinding Bind(IExchange exchange, IQueue queue, string routingKey);

        void BindingDelete(IBinding binding);

        Task PublishAsync<T>(IExchange exchange, string routingKey, bool mandatory, IMessage<T> message) where T : class;

        void Publish<T>(IExchange exchange, string routingKey, bool mandatory, IMessage<T> message) where T : class;

        /// <summary>
        /// Consumes the queue; each message whose type is a <typeparamref name="T"/> is handed to
        /// <paramref name="onMessage"/> and acknowledged when the returned task completes.
        /// Disposing the result stops consuming.
        /// </summary>
        IDisposable Consume<T>(IQueue queue, Func<IMessage<T>, MessageReceivedInfo, Task> onMessage) where T : class;
    }

    public static class RabbitHutch
    {
        /// <summary>
        /// Creates a bus and starts connecting it; the bus reconnects by itself when the
        /// connection is lost. <paramref name="registerServices"/> must register an
        /// <see cref="ISerializer"/>.
        /// </summary>
        public static IBus CreateBus(ConnectionConfiguration connectionConfiguration, Action<IServiceRegister> registerServices)
        {
            if (connectionConfiguration == null)
                throw new ArgumentNullException(nameof(connectionConfiguration));

            var container = new ServiceContainer();
            registerServices?.Invoke(container);

            var serializer = container.Resolve<ISerializer>()
                ?? throw new InvalidOperationException("No ISerializer is registered for the bus.");

            return new RabbitBus(new RabbitAdvancedBus(connectionConfiguration, serializer));
        }
    }

    internal sealed class RabbitBus : IBus
    {
        private readonly RabbitAdvancedBus _advanced;

        internal RabbitBus(RabbitAdvancedBus advanced)
        {
            _advanced = advanced;
        }

        public IAdvancedBus Advanced => _advanced;

        public bool IsConnected => _advanced.IsConnected;

        public void Dispose() => _advanced.Dispose();
    }
}
