using System;

namespace Evvovik.Api.Common.V2
{
    /// <summary>
    /// Represents the capability to add/override service registrations at runtime of an application domain.
    /// </summary>
    public interface IRuntimeServiceRegistrar
    {
        /// <summary>
        /// Adds/overrides the passed type to the dependency injection service for the application domain.
        /// </summary>
        /// <param name="registrationDelegate">The delegate to modify the registrations.</param>
        void UpdateRegistrations(Action<IServiceRegistrar> registrationDelegate);
    }
}
