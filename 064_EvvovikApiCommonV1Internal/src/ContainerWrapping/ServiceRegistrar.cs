using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V1.Internal.ContainerWrapping
{
    /// <summary>
    /// Collects the registrations of an add-on of the first API version until <see cref="V2.Internal.ContainerWrapping.ServiceRegistrar.Apply"/>:
    /// the second version's registrar.
    /// </summary>
    internal class ServiceRegistrar : V2.Internal.ContainerWrapping.ServiceRegistrar, IServiceRegistrar
    {
        public ServiceRegistrar(IOwsContainer container)
            : base(container)
        {
        }
    }
}
