using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using VelnoLin.Tools.Extensions.Container;

    /// <summary>
    /// The dependency-injection container every module registers its services in and resolves them from.
    /// "Register" registers a new instance per resolve; "RegisterSingletonInstance" registers one shared instance.
    /// </summary>
    public interface IOwsContainer : IDisposable
    {
        IOwsContainer Register<TFrom, TTo>(params OwsInjectionMember[] injectionMembers) where TTo : TFrom;

        IOwsContainer Register<TFrom, TTo>(string name, params OwsInjectionMember[] injectionMembers) where TTo : TFrom;

        IOwsContainer Register<T>(params OwsInjectionMember[] injectionMembers);

        IOwsContainer Register<T>(string name, params OwsInjectionMember[] injectionMembers);

        IOwsContainer RegisterType(Type from, Type to, string name, params OwsInjectionMember[] injectionMembers);

        IOwsContainer RegisterSingletonInstance<T>(T instance);

        IOwsContainer RegisterSingletonInstance<T>(string name, T instance);

        IOwsContainer RegisterSingletonInstance<T>(params OwsInjectionMember[] injectionMembers);

        IOwsContainer RegisterSingletonInstance<TFrom, TTo>(params OwsInjectionMember[] injectionMembers) where TTo : TFrom;

        IOwsContainer RegisterSingletonInstance<TFrom, TTo>(string name, params OwsInjectionMember[] injectionMembers) where TTo : TFrom;

        /// <summary>
        /// Registers <paramref name="implementationType"/> as one shared instance under itself and every role
        /// in <paramref name="roles"/>, creates that instance at once and returns it.
        /// </summary>
        object RegisterAndResolveSingletonInstance(Type implementationType, params Type[] roles);

        /// <summary>
        /// Registers through the fluent configuration; the registrations are applied when <paramref name="configure"/> returns.
        /// </summary>
        IOwsContainer Fluent(Action<IContainerConfiguration> configure);

        T Resolve<T>();

        T Resolve<T>(string name);

        object Resolve(Type type);

        object Resolve(Type type, string name);

        /// <summary>
        /// All named registrations of <typeparamref name="T"/> (roles added with AddToRoles, named registrations).
        /// </summary>
        IEnumerable<T> ResolveAll<T>();

        IEnumerable<object> ResolveAll(Type type);

        bool IsTypeRegistered<T>();

        bool IsTypeRegistered<T>(string name);

        bool IsTypeRegistered(Type type);

        bool IsTypeRegistered(Type type, string name);

        /// <summary>
        /// Tells the container the caller no longer needs <paramref name="instance"/>. Instances the container
        /// owns (singletons) stay alive; they are disposed with the container.
        /// </summary>
        void Teardown(object instance);

        /// <summary>
        /// Calls <paramref name="handler"/> for every instance the container creates from now on.
        /// </summary>
        void OnInstanceCreated(Action<OwsInterceptionInfo> handler);
    }
}
