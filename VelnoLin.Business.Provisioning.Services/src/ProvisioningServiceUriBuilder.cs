using System;
using System.Globalization;

namespace VelnoLin.Business.Provisioning.Services
{
    /// <summary>
    /// The base address of the server's data services (where the provisioning service answers) from the server's
    /// host name and secured port.
    /// </summary>
    public static class ProvisioningServiceUriBuilder
    {
        public static string BuildBaseUri(string serverHostName, int port)
        {
            if (string.IsNullOrWhiteSpace(serverHostName)) throw new ArgumentException("The server host name is empty.", nameof(serverHostName));
            if (port <= 0) throw new ArgumentOutOfRangeException(nameof(port), port, "The port must be positive.");

            return new UriBuilder(Uri.UriSchemeHttps, serverHostName.Trim(), port).Uri.ToString();
        }

        public static string BuildBaseUri(string serverHostName, int? port)
        {
            // A null port becomes 0, which the overload above rejects, so a null port always
            // throws.
            return BuildBaseUri(serverHostName, port ?? 0);
        }

        internal static Uri BuildActionUri(string dataServicesRootUrl, string action)
        {
            if (string.IsNullOrWhiteSpace(dataServicesRootUrl)) throw new ArgumentException("The data services root url is empty.", nameof(dataServicesRootUrl));

            var root = dataServicesRootUrl.EndsWith("/", StringComparison.Ordinal) ? dataServicesRootUrl : dataServicesRootUrl + "/";
            return new Uri(new Uri(root), string.Format(CultureInfo.InvariantCulture, "ProvisioningService/{0}", action));
        }
    }
}
