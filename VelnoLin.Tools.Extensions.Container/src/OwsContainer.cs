using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// <see cref="IOwsContainer"/> over the Unity container.
    /// </summary>
    public class OwsContainer : IOwsContainer
    {
        private readonly IUnityContainer _unityContainer;
        private readonly InstanceCreatedExtension _instanceCreatedExtension = new InstanceCreatedExtension();
        private bool _disposed;

        public OwsContainer()
            : this(new UnityContainer())
        {
        }

        /// <summary>
        /// Wraps an existing Unity container (e.g. the one a bootstrapper created). The wrapper registers
        /// itself as <see cref="IOwsContainer"/> in it.
        /// </summary>
        public OwsContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));

            // Added before any registration of this wrapper, so the build plans of all later registrations report
            // the instances they create to OnInstanceCreated handlers.
            _unityContainer.AddExtension(_instanceCreatedExtension);
            _unityContainer.AddExtension(new FuncFactoryExtension());
            _unityContainer.RegisterInstance<IOwsContainer>(this, new ExternallyControlledLifetimeManager());
        }

        /// <summary>
        /// The Unity container underneath.
        /// </summary>
        public IUnityContainer UnityContainer => _unityContainer;

        public IOwsContainer Register<TFrom, TTo>(params OwsInjectionMember[] injectionMembers) where TTo : TFrom
        {
            return Register<TFrom, TTo>(null, injectionMembers);
        }

        public IOwsContainer Register<TFrom, TTo>(string name, params OwsInjectionMember[] injectionMembers) where TTo : TFrom
        {
            _unityContainer.RegisterType(typeof(TFrom), typeof(TTo), name, new TransientLifetimeManager(), Convert(injectionMembers));
            return this;
        }

        public IOwsContainer Register<T>(params OwsInjectionMember[] injectionMembers)
        {
            return Register<T>(null, injectionMembers);
        }

        public IOwsContainer Register<T>(string name, params OwsInjectionMember[] injectionMembers)
        {
            _unityContainer.RegisterType(null, typeof(T), name, new TransientLifetimeManager(), Convert(injectionMembers));
            return this;
        }

        public IOwsContainer RegisterType(Type from, Type to, string name, params OwsInjectionMember[] injectionMembers)
        {
            _unityContainer.RegisterType(from, to, name, new TransientLifetimeManager(), Convert(injectionMembers));
            return this;
        }

        public IOwsContainer RegisterSingletonInstance<T>(T instance)
        {
            return RegisterSingletonInstance(null, instance);
        }

        public IOwsContainer RegisterSingletonInstance<T>(string name, T instance)
        {
            _unityContainer.RegisterInstance(typeof(T), name, instance, new ContainerControlledLifetimeManager());
            return this;
        }

        public IOwsContainer RegisterSingletonInstance<T>(params OwsInjectionMember[] injectionMembers)
        {
            RegisterSingleton(null, typeof(T), null, Convert(injectionMembers));
            return this;
        }

        public IOwsContainer RegisterSingletonInstance<TFrom, TTo>(params OwsInjectionMember[] injectionMembers) where TTo : TFrom
        {
            return RegisterSingletonInstance<TFrom, TTo>(null, injectionMembers);
        }

        public IOwsContainer RegisterSingletonInstance<TFrom, TTo>(string name, params OwsInjectionMember[] injectionMembers) where TTo : TFrom
        {
            RegisterSingleton(typeof(TFrom), typeof(TTo), name, Convert(injectionMembers));
            return this;
        }

        public object RegisterAndResolveSingletonInstance(Type implementationType, params Type[] roles)
        {
            if (implementationType == null)
            {
                throw new ArgumentNullException(nameof(implementationType));
            }

            RegisterSingleton(null, implementationType, null, new InjectionMember[0]);
            foreach (var role in roles ?? Type.EmptyTypes)
            {
                if (role == implementationType)
                {
                    continue;
                }

                if (!role.IsAssignableFrom(implementationType))
                {
                    throw new ArgumentException($"{implementationType} does not implement {role}.", nameof(roles));
                }

                _unityContainer.RegisterFactory(role, null, (c, t, n) => c.Resolve(implementationType), new TransientLifetimeManager());
            }

            return _unityContainer.Resolve(implementationType);
        }

        public IOwsContainer Fluent(Action<IContainerConfiguration> configure)
        {
            if (configure == null)
            {
                throw new ArgumentNullException(nameof(configure));
            }

            var configuration = new ContainerConfiguration();
            configure(configuration);
            configuration.Apply(_unityContainer);
            return this;
        }

        public T Resolve<T>()
        {
            return _unityContainer.Resolve<T>();
        }

        public T Resolve<T>(string name)
        {
            return _unityContainer.Resolve<T>(name);
        }

        public object Resolve(Type type)
        {
            return _unityContainer.Resolve(type);
        }

        public object Resolve(Type type, string name)
        {
            return _unityContainer.Resolve(type, name);
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            return _unityContainer.ResolveAll<T>();
        }

        public IEnumerable<object> ResolveAll(Type type)
        {
            return _unityContainer.ResolveAll(type);
        }

        public bool IsTypeRegistered<T>()
        {
            return IsTypeRegistered(typeof(T), null);
        }

        public bool IsTypeRegistered<T>(string name)
        {
            return IsTypeRegistered(typeof(T), name);
        }

        public bool IsTypeRegistered(Type type)
        {
            return IsTypeRegistered(type, null);
        }

        public bool IsTypeRegistered(Type type, string name)
        {
            return _unityContainer.IsRegistered(type, name);
        }

        public void Teardown(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // Like Unity's own teardown: the container keeps the instances whose lifetime it manages
            // (they are disposed with the container); an instance it does not hold is the caller's.
        }

        public void OnInstanceCreated(Action<OwsInterceptionInfo> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            _instanceCreatedExtension.Add(handler);
        }

        public void Dispose()
        {
            // The container may hold this wrapper as a disposable singleton (RegisterSingletonInstance<IOwsContainer>),
            // so disposing the container comes back here.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _unityContainer.Dispose();
        }

        /// <summary>
        /// One instance per class: <paramref name="to"/> is registered as a singleton once (a later singleton registration
        /// of the class keeps that instance) and <paramref name="from"/> is mapped to it, so the class and its interfaces
        /// resolve the one instance. Registered again under the same <paramref name="from"/> and name, the class is a new
        /// singleton registration with its own instance from then on, as in Unity.
        /// </summary>
        private void RegisterSingleton(Type from, Type to, string name, InjectionMember[] injectionMembers)
        {
            var again = from != null && from != to && _unityContainer.Registrations.Any(r => r.RegisteredType == from && r.MappedToType == to && r.Name == name);
            if (again || !_unityContainer.Registrations.Any(r => r.RegisteredType == to && r.Name == name && r.LifetimeManager is ContainerControlledLifetimeManager))
            {
                _unityContainer.RegisterType(null, to, name, new ContainerControlledLifetimeManager(), injectionMembers);
            }

            if (from != null && from != to)
            {
                _unityContainer.RegisterType(from, to, name, new TransientLifetimeManager());
            }
        }

        private static InjectionMember[] Convert(OwsInjectionMember[] injectionMembers)
        {
            return (injectionMembers ?? new OwsInjectionMember[0]).Where(m => m != null).Select(m => m.ToInjectionMember()).ToArray();
        }
    }
}
