using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using VelnoLin.Tools.Extensions.Container.Contracts.Extensions;

namespace VelnoLin.Tools.WcfProxy
{
    /// <summary>
    /// Builds the client endpoint of a named service: the client endpoint of that name in the application
    /// configuration (system.serviceModel/client), else the service's address by <see cref="OwsServiceEndpoints"/>
    /// with the binding its scheme calls for.
    /// </summary>
    public static class ServiceEndpointFactory
    {
        public static ServiceEndpoint CreateServiceEndpoint<TContract>(string name)
            where TContract : class
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A service needs a name.", nameof(name));
            }

            if (IsClientEndpointConfigured(name))
            {
                // The channel factory reads binding, address and behaviours of the configured endpoint.
                return new ChannelFactory<TContract>(name).Endpoint;
            }

            var address = OwsServiceEndpoints.GetAddress(name);
            return new ServiceEndpoint(ContractDescription.GetContract(typeof(TContract)), OwsServiceEndpoints.CreateBinding(address), new EndpointAddress(address));
        }

        private static bool IsClientEndpointConfigured(string name)
        {
            var section = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            return section != null && section.Endpoints.Cast<ChannelEndpointElement>().Any(e => string.Equals(e.Name, name, StringComparison.Ordinal));
        }
    }
}
