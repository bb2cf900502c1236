using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Defines additional extension methods on DI encapsulations.
    /// </summary>
    public static class HttpClientContainerExtensions
    {
        /// <summary>
        /// Registers a HTTP client instance within the container.
        /// </summary>
        /// <typeparam name="TClientInterface">An interface type that is implemented by <typeparamref name="TClientImplementation"/>.</typeparam>
        /// <typeparam name="TClientImplementation">An implementation type that implements <typeparamref name="TClientInterface"/>.</typeparam>
        /// <param name="container">The container instance to operate on.</param>
        /// <param name="configureClient">An <see cref="Action{T}"/> that abstracts the configuration of a new <see cref="IClientConfiguration"/> instance that gets passed to <typeparamref name="TClientImplementation"/>'s constructor.</param>
        /// <returns>The container instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="configureClient"/> is <see langword="null"/>.</exception>
        public static IOwsContainer RegisterHttpClient<TClientInterface, TClientImplementation>(this IOwsContainer container, Action<IClientConfiguration> configureClient) where TClientImplementation : class, TClientInterface
        {
            if (configureClient == null)
            {
                throw new ArgumentNullException(nameof(configureClient));
            }

            // The configuration is created and configured once at registration, so the same HTTP
            // client is used by every resolved instance.
            ClientConfiguration clientConfiguration = new ClientConfiguration();
            configureClient(clientConfiguration);
            // The logger service is resolved immediately, so it must already be registered before
            // this call.
            ILoggerService loggerService = container.Resolve<ILoggerService>();
            // With a singleton registration the factory runs at most once, on first resolution,
            // not at registration time.
            container.Fluent(containerConfiguration => containerConfiguration.Register(() => CreateClient<TClientImplementation>(clientConfiguration, loggerService)).SetRole<TClientInterface>().Singleton());

            return container;
        }

        private static TClient CreateClient<TClient>(object clientConfiguration, object loggerService)
        {
            // The implementation needs a public constructor taking (configuration, logger service)
            // in that order; otherwise creation fails at runtime.
            return (TClient) Activator.CreateInstance(typeof(TClient), new object[] {clientConfiguration, loggerService});
        }
    }
}
