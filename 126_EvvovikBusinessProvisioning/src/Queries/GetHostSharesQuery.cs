/*
 * Query for a host's share names, carrying the host name, user credentials and a timeout given in
 * milliseconds.
 */
using System.Collections.Generic;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Infrastructure.Core.Credentials;

namespace Evvovik.Business.Provisioning.Queries
{
    public class GetHostSharesQuery : IQuery<IEnumerable<string>>
    {
        public string HostName { get; set; }
        public UserCredentials UserCredentials { get; set; }
        public int TimeOutInMs { get; set; }
    }
}
