using System;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// Fluent registration, used inside <see cref="IOwsContainer.Fluent"/>.
    /// </summary>
    public interface IContainerConfiguration
    {
        /// <summary>Registers a type that the container builds.</summary>
        IRegistrationConfiguration RegisterType<T>();

        /// <summary>Registers a factory that creates the instance.</summary>
        IRegistrationConfiguration Register<T>(Func<T> factory);

        /// <summary>Registers an existing instance (always one shared instance).</summary>
        IRegistrationConfiguration RegisterSingletonInstance<T>(T instance);
    }

    /// <summary>
    /// One fluent registration. Without any role it is registered under its own type. The lifetime is per
    /// request unless <see cref="Singleton"/> or <see cref="Scoped"/> is chosen; all roles share that lifetime,
    /// so a singleton is the same instance under every role.
    /// </summary>
    public interface IRegistrationConfiguration
    {
        /// <summary>Makes the registration the default of <typeparamref name="TRole"/>.</summary>
        IRegistrationConfiguration SetRole<TRole>();

        /// <summary>
        /// Adds the registration to the ones returned by ResolveAll of <typeparamref name="TRole"/>,
        /// under <paramref name="key"/> (or a generated name).
        /// </summary>
        IRegistrationConfiguration AddToRoles<TRole>(string key = null);

        IRegistrationConfiguration Singleton();

        /// <summary>One instance per (child) container.</summary>
        IRegistrationConfiguration Scoped();

        IRegistrationConfiguration PerRequest();
    }
}
