using System;

namespace Evvovik.Api.Common.V1.Internal.ContainerWrapping
{
    /// <summary>
    /// The first API version's run-time registrar: the second version's, on the first version's registrars.
    /// </summary>
    internal class RuntimeServiceRegistrar : V2.Internal.ContainerWrapping.RuntimeServiceRegistrar, IRuntimeServiceRegistrar
    {
        public RuntimeServiceRegistrar(Func<ServiceRegistrar> createRegistrar)
            : base(createRegistrar)
        {
        }
    }
}
