using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Tells whether a host name denotes this machine.
    /// </summary>
    public static class NetworkHostHandler
    {
        /// <summary>
        /// By name only: ".", "(local)", "localhost", a loopback address, this machine's name (also fully qualified)
        /// or the DNS host name. Null or blank names count as this machine. No DNS lookup is made.
        /// </summary>
        public static bool IsOnLocalHostFast(string hostName)
        {
            // A null or blank name counts as this machine.
            if (string.IsNullOrWhiteSpace(hostName))
            {
                return true;
            }

            // Leading backslashes and the trailing dot of a fully qualified name go first. A lone
            // "." trims to empty and so counts as local.
            var name = hostName.Trim().TrimStart('\\').TrimEnd('.');
            // Only the host part of "host\share..." is compared.
            var slash = name.IndexOf('\\');
            if (slash >= 0)
            {
                name = name.Substring(0, slash);
            }

            if (name.Length == 0 || name == "." || name.Equals("(local)", StringComparison.OrdinalIgnoreCase)
                || name.Equals("localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (IPAddress.TryParse(name, out var address) && IPAddress.IsLoopback(address))
            {
                return true;
            }

            var machineName = Environment.MachineName;
            if (name.Equals(machineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var dot = name.IndexOf('.');
            // Compares the first label of a dotted name, so "pc1.corp.local" matches machine
            // "pc1". IP addresses are excluded so their first octet is never compared with the
            // machine name.
            if (dot > 0 && !IPAddress.TryParse(name, out _) && name.Substring(0, dot).Equals(machineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                // Dns.GetHostName can throw SocketException; that counts as not local.
                return name.Equals(Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Like <see cref="IsOnLocalHostFast"/>; other names are resolved and compared with this machine's addresses.
        /// </summary>
        public static bool IsOnLocalHost(this string hostName)
        {
            // Cheap name checks first; only other names get a DNS lookup.
            if (IsOnLocalHostFast(hostName))
            {
                return true;
            }

            try
            {
                // Null or blank names returned true above, so Trim cannot meet null here.
                var name = hostName.Trim().TrimStart('\\');
                var slash = name.IndexOf('\\');
                if (slash >= 0)
                {
                    name = name.Substring(0, slash);
                }

                // Any resolved loopback address counts as this machine.
                var hostAddresses = Dns.GetHostAddresses(name);
                if (hostAddresses.Any(IPAddress.IsLoopback))
                {
                    return true;
                }

                // Addresses of all interfaces, whatever their state.
                var localAddresses = NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                    .Select(unicast => unicast.Address)
                    .ToList();
                return hostAddresses.Any(localAddresses.Contains);
            }
            catch (SocketException)
            {
                // Failed lookups or interface queries count as not local rather than throwing.
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }
    }
}
