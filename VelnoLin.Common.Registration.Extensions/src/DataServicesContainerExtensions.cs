using System;
using System.Configuration;
using VelnoLin.Tools.Configuration;

namespace VelnoLin.Common.Registration.Extensions
{
    /// <summary>
    /// Where the clients of the data services reach the server.
    /// </summary>
    public static class DataServicesContainerExtensions
    {
        /// <summary>
        /// The base URL of the data services: HTTPS (the data services port is a TLS port; the clients present a certificate) to the server and data services port of the
        /// "serviceConsumer" section, with a trailing slash so relative service paths append to it
        /// (e.g. "https://server01:42928/").
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">The application has no "serviceConsumer" section.</exception>
        public static string GetBaseUrl()
        {
            var configuration = ServiceConsumerConfiguration.GetInstance()
                ?? throw new ConfigurationErrorsException($"The configuration section '{ServiceConsumerConfiguration.SectionName}' is missing.");

            return new UriBuilder(Uri.UriSchemeHttps, configuration.Server, configuration.DataServicesPort).Uri.ToString();
        }
    }
}
