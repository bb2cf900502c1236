using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    /// <summary>The network interfaces a firewall rule applies to.</summary>
    public enum InterfaceType
    {
        Any,
        All = Any,
        Lan,
        Wireless,
        RemoteAccess
    }

    /// <summary>The protocol of a firewall rule.</summary>
    public enum Protocol
    {
        Tcp,
        TCP = Tcp,
        Udp,
        UDP = Udp
    }

    /// <summary>
    /// The local ports of a firewall rule.
    /// </summary>
    public class PortDescriptor
    {
        public PortDescriptor(params int[] ports)
        {
            if (ports == null || ports.Length == 0)
            {
                throw new ArgumentException("At least one port is required.", nameof(ports));
            }

            var invalid = ports.Where(port => port < 1 || port > 65535).ToArray();
            if (invalid.Length > 0)
            {
                throw new ArgumentOutOfRangeException(nameof(ports), $"Invalid port(s): {string.Join(", ", invalid)}.");
            }

            Ports = ports.Distinct().ToArray();
        }

        public IReadOnlyList<int> Ports { get; }

        /// <summary>The ports as the firewall expects them, e.g. "42927,42928".</summary>
        public override string ToString()
        {
            return string.Join(",", Ports);
        }
    }

    /// <summary>
    /// An inbound firewall rule that opens local ports.
    /// </summary>
    public class PortRuleDescriptor
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public InterfaceType InterfaceType { get; set; }

        public Protocol Protocol { get; set; }

        public PortDescriptor LocalPorts { get; set; }

        public override string ToString()
        {
            return $"{Name} ({Protocol} {LocalPorts})";
        }
    }
}
