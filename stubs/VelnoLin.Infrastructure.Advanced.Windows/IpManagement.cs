// Stand-in for the IP management of VelnoLin.Infrastructure.Advanced (the IP helper's TCP table with the owning
// process of each listener), which needs Windows: a port counts as used while a TCP listener of this machine is bound
// to it; the stand-in names the listening endpoint, since it cannot name the owning process.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace VelnoLin.Infrastructure.Advanced.IpManagement
{
    public static class ManagedIpHandler
    {
        public static IEnumerable<string> GetLocalProcessFullNamesUsingPort(int port)
        {
            return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners()
                .Where(endPoint => endPoint.Port == port)
                .Select(endPoint => $"listener at {endPoint}")
                .ToList();
        }
    }
}
