// Stands in for EasyNetQ's ConnectionConfiguration and HostConfiguration of the older EasyNetQ API.
// Ssl is RabbitMQ.Client's own SslOption, as it was there.
using System.Collections.Generic;
using RabbitMQ.Client;

namespace EasyNetQ
{
    public class ConnectionConfiguration
    {
        public const ushort DefaultPort = 5672;

        public ushort Port { get; set; } = DefaultPort;

        public string VirtualHost { get; set; } = "/";

        public string UserName { get; set; } = "guest";

        public string Password { get; set; } = "guest";

        /// <summary>Heartbeat in seconds; 0 switches heartbeats off.</summary>
        public ushort RequestedHeartbeat { get; set; } = 10;

        /// <summary>Connection timeout in seconds.</summary>
        public ushort Timeout { get; set; } = 10;

        /// <summary>The client name shown by the server.</summary>
        public string Name { get; set; }

        /// <summary>Publishes wait until the server confirms them.</summary>
        public bool PublisherConfirms { get; set; }

        /// <summary>The SASL mechanisms offered to the server; null offers PLAIN.</summary>
        public IList<IAuthMechanismFactory> AuthMechanisms { get; set; }

        public IList<HostConfiguration> Hosts { get; set; } = new List<HostConfiguration>();
    }

    public class HostConfiguration
    {
        public string Host { get; set; }

        /// <summary>0 takes the port of the connection configuration.</summary>
        public ushort Port { get; set; }

        public SslOption Ssl { get; } = new SslOption();
    }
}
