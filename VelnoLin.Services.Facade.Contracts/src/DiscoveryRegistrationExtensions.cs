using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.ServiceDiscovery;

namespace VelnoLin.Services.Facade.Contracts
{
    public static class DiscoveryRegistrationExtensions
    {
        /// <summary>
        /// Publishes a service for discovery: <typeparamref name="TEndpointInfoProvider"/> joins
        /// the endpoint info providers that the discovery resolves all of (one shared instance).
        /// </summary>
        public static void RegisterDiscoveryServiceEndpoint<TEndpointInfoProvider>(this IOwsContainer container)
            where TEndpointInfoProvider : IEndpointInfoProvider
        {
            container.Fluent(configuration => configuration
                .RegisterType<TEndpointInfoProvider>()
                .AddToRoles<IEndpointInfoProvider>(typeof(TEndpointInfoProvider).FullName)
                .Singleton());
        }
    }
}
