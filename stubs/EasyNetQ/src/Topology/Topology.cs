// Stands in for EasyNetQ's EasyNetQ.Topology types (IExchange, IQueue, IBinding and their classes)
// of the older EasyNetQ API that NuGet no longer serves.
namespace EasyNetQ.Topology
{
    /// <summary>A declared exchange.</summary>
    public interface IExchange
    {
        string Name { get; }

        string Type { get; }
    }

    /// <summary>A declared queue.</summary>
    public interface IQueue
    {
        string Name { get; }
    }

    /// <summary>A binding of a queue to an exchange under a routing key.</summary>
    public interface IBinding
    {
        IExchange Exchange { get; }

        IQueue Queue { get; }

        string RoutingKey { get; }
    }

    public class Exchange : IExchange
    {
        public Exchange(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public string Type { get; }
    }

    public class Queue : IQueue
    {
        public Queue(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Binding : IBinding
    {
        public Binding(IExchange exchange, IQueue queue, string routingKey)
        {
            Exchange = exchange;
            Queue = queue;
            RoutingKey = routingKey;
        }

        public IExchange Exchange { get; }

        public IQueue Queue { get; }

        public string RoutingKey { get; }
    }
}
