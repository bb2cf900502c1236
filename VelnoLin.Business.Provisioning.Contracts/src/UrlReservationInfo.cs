using System;
using System.Security.Principal;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// An HTTP URL reservation ("http://+:port/path/") and the account allowed to listen on it.
    /// </summary>
    public class UrlReservationInfo
    {
        public UrlReservationInfo(string url, SecurityIdentifier securityIdentifier)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("A URL is required.", nameof(url));
            }

            // The HTTP server API only accepts reservations that end with a slash.
            Url = url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
            SecurityIdentifier = securityIdentifier ?? throw new ArgumentNullException(nameof(securityIdentifier));
        }

        public string Url { get; }

        public SecurityIdentifier SecurityIdentifier { get; }

        public override string ToString()
        {
            return $"{Url} ({SecurityIdentifier.Value})";
        }
    }
}
