using System;

namespace Evvovik.Api.Common.V2.Internal.ContainerWrapping
{
    /// <summary>
    /// Lets add-ons change registrations after start-up: every call gets a fresh registrar, and its
    /// registrations reach the container only if the delegate returns without throwing.
    /// </summary>
    internal class RuntimeServiceRegistrar : IRuntimeServiceRegistrar
    {
        private readonly Func<ServiceRegistrar> _createRegistrar;

        public RuntimeServiceRegistrar(Func<ServiceRegistrar> createRegistrar)
        {
            _createRegistrar = createRegistrar ?? throw new ArgumentNullException(nameof(createRegistrar));
        }

        public void UpdateRegistrations(Action<IServiceRegistrar> registrationDelegate)
        {
            if (registrationDelegate == null) throw new ArgumentNullException(nameof(registrationDelegate));

            var registrar = _createRegistrar();
            registrationDelegate(registrar);
            registrar.Apply();
        }
    }
}
