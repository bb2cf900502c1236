using System;
using VelnoLin.Common.Registration.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;

namespace VelnoLin.Data.Services.Client.Registration
{
    /// <summary>
    /// Registers the HTTP clients of the data services, all addressed the same way: relative to the data services'
    /// base address that the station's "serviceConsumer" settings give (server and data services port), with JSON
    /// bodies. The client certificate and the pinned roots are those of <see cref="ClientConfiguration.Initialize"/>,
    /// which the program calls at start, before the container is configured.
    /// </summary>
    public static class DataServiceClientContainerExtensions
    {
        /// <summary>
        /// Registers <typeparamref name="TClientImplementation"/> as the singleton <typeparamref name="TClientInterface"/>
        /// (see <see cref="HttpClientContainerExtensions.RegisterHttpClient{TClientInterface,TClientImplementation}"/>).
        /// </summary>
        /// <exception cref="InvalidOperationException"><see cref="ClientConfiguration.Initialize"/> has not been called.</exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">The application has no "serviceConsumer" section.</exception>
        public static IOwsContainer RegisterDataServiceClient<TClientInterface, TClientImplementation>(this IOwsContainer container)
            where TClientImplementation : class, TClientInterface
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            return container.RegisterHttpClient<TClientInterface, TClientImplementation>(ConfigureDataServiceClient);
        }

        /// <summary>
        /// Points a client configuration at the data services and gives it the JSON serializer.
        /// </summary>
        public static void ConfigureDataServiceClient(IClientConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Read when the client is registered, so a missing setting stops the start rather than the first request.
            var baseAddress = new Uri(DataServicesContainerExtensions.GetBaseUrl());
            configuration.ConfigureHttpClient(httpClient => httpClient.BaseAddress = baseAddress);
            configuration.Serializer = new JsonSerializer();
        }
    }
}
