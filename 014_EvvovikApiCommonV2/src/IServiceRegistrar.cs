using System;

namespace Evvovik.Api.Common.V2
{
    /// <summary>
    /// Provides a method to register factory methods and types for dependency injection purposes.
    /// </summary>
    public interface IServiceRegistrar
    {
        /// <summary>
        /// Registers an instance as singleton.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        IComponentRegistration RegisterSingletonInstance(object instance);

        /// <summary>
        /// Registers a type.
        /// </summary>
        /// <typeparam name="T">The type to register.</typeparam>
        /// <returns>The <see cref="IComponentRegistration"/>.</returns>
        IComponentRegistration RegisterType<T>();

        /// <summary>
        /// Registers a type.
        /// </summary>
        /// <param name="t">The type to register.</param>
        /// <returns>The <see cref="IComponentRegistration"/>.</returns>
        IComponentRegistration RegisterType(Type t);

        /// <summary>
        /// Registers a factory method providing T instances.
        /// </summary>
        /// <typeparam name="T">The target type for the instance created by the factory method.</typeparam>
        /// <param name="factory">The factory method.</param>
        /// <returns>The <see cref="IComponentRegistration"/>.</returns>
        IComponentRegistration Register<T>(Func<T> factory);
    }
}
