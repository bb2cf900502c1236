using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace VelnoLin.Tools.Extensions.Container.Contracts.Extensions
{
    /// <summary>
    /// Where the services that <see cref="OwsServiceRegistrationExtensions"/> hosts and connects to are reached.
    /// A service registered under a name without an explicit address is reached at the base address
    /// (appSettings "OwsServiceBaseAddress", default <see cref="DefaultBaseAddress"/>) followed by the name, so a host
    /// and its clients that use the same name meet at the same address. The binding follows the address scheme.
    /// </summary>
    public static class OwsServiceEndpoints
    {
        public const string BaseAddressSetting = "OwsServiceBaseAddress";

        public const string DefaultBaseAddress = "net.pipe://localhost/VelnoLin/";

        /// <summary>
        /// The address of the service named <paramref name="name"/>.
        /// </summary>
        public static Uri GetAddress(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A service needs a name.", nameof(name));
            }

            var baseAddress = ConfigurationManager.AppSettings[BaseAddressSetting];
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                baseAddress = DefaultBaseAddress;
            }

            if (!baseAddress.EndsWith("/", StringComparison.Ordinal))
            {
                baseAddress += "/";
            }

            return new Uri(new Uri(baseAddress, UriKind.Absolute), Uri.EscapeDataString(name));
        }

        /// <summary>
        /// The binding for <paramref name="address"/>'s scheme: http(s) basic HTTP, net.tcp TCP, net.pipe named pipes.
        /// </summary>
        public static Binding CreateBinding(Uri address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            switch (address.Scheme)
            {
                case "http":
                    return new BasicHttpBinding();
                case "https":
                    return new BasicHttpBinding(BasicHttpSecurityMode.Transport);
                case "net.tcp":
                    return new NetTcpBinding();
                case "net.pipe":
                    return new NetNamedPipeBinding();
                default:
                    throw new NotSupportedException($"No binding for the address scheme '{address.Scheme}' ({address}).");
            }
        }

        /// <summary>
        /// Whether the application configuration (system.serviceModel/client) defines the client endpoint named
        /// <paramref name="name"/>.
        /// </summary>
        internal static bool IsClientEndpointConfigured(string name)
        {
            var section = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            return section != null && section.Endpoints.Cast<ChannelEndpointElement>().Any(e => string.Equals(e.Name, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Whether the application configuration (system.serviceModel/services) defines endpoints for the service
        /// implemented by <paramref name="serviceType"/>.
        /// </summary>
        internal static bool IsServiceConfigured(Type serviceType)
        {
            var section = ConfigurationManager.GetSection("system.serviceModel/services") as ServicesSection;
            return section != null && section.Services.Cast<ServiceElement>()
                .Any(s => string.Equals(s.Name, serviceType.FullName, StringComparison.Ordinal) && s.Endpoints.Count > 0);
        }
    }
}
