using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Api.Common.V2.Internal.ContainerWrapping
{
    /// <summary>
    /// Collects an add-on's registrations and puts them into the application container only when
    /// <see cref="Apply"/> runs, so an add-on whose registration throws leaves nothing behind.
    /// A registration stands under the roles given with As&lt;T&gt;, else under its own type.
    /// </summary>
    internal class ServiceRegistrar : IServiceRegistrar
    {
        private readonly IOwsContainer _container;
        private readonly List<ComponentRegistration> _registrations = new List<ComponentRegistration>();

        public ServiceRegistrar(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public IComponentRegistration RegisterSingletonInstance(object instance)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            // Registered under the instance's runtime type, not the static type of the argument.
            return Add(new ComponentRegistration(instance.GetType(), ComponentSource.Instance, instance));
        }

        public IComponentRegistration RegisterType<T>()
        {
            return RegisterType(typeof(T));
        }

        public IComponentRegistration RegisterType(Type t)
        {
            if (t == null) throw new ArgumentNullException(nameof(t));
            return Add(new ComponentRegistration(t, ComponentSource.Type, null));
        }

        public IComponentRegistration Register<T>(Func<T> factory)
        {
            if (factory == null) throw new ArgumentNullException(nameof(factory));
            return Add(new ComponentRegistration(typeof(T), ComponentSource.Factory, factory));
        }

        /// <summary>
        /// Puts the collected registrations into the container, in the order they were made, and
        /// forgets them; a second call adds only what was registered since.
        /// </summary>
        public void Apply()
        {
            // The batch is taken and cleared before the container runs. A failing Fluent call
            // therefore drops it, and the next Apply does not replay it.
            var registrations = _registrations.ToList();
            _registrations.Clear();
            // An empty batch never touches the container.
            if (registrations.Count == 0)
            {
                return;
            }

            _container.Fluent(configuration =>
            {
                foreach (var registration in registrations)
                {
                    registration.ApplyTo(configuration);
                }
            });
        }

        private ComponentRegistration Add(ComponentRegistration registration)
        {
            _registrations.Add(registration);
            return registration;
        }
    }

    internal enum ComponentSource
    {
        Type,
        Factory,
        Instance
    }

    /// <summary>
    /// One collected registration. Instances are always singletons; types and factories are
    /// created per request unless Singleton() is called.
    /// </summary>
    internal class ComponentRegistration : IComponentRegistration
    {
        /// <summary>
        /// Generic definitions, closed over the registration's type in ApplyTo, because that type
        /// is known only at run time.
        /// </summary>
        private static readonly MethodInfo RegisterTypeMethod = typeof(IContainerConfiguration).GetMethod(nameof(IContainerConfiguration.RegisterType));
        private static readonly MethodInfo RegisterFactoryMethod = typeof(IContainerConfiguration).GetMethod(nameof(IContainerConfiguration.Register));
        private static readonly MethodInfo RegisterInstanceMethod = typeof(IContainerConfiguration).GetMethod(nameof(IContainerConfiguration.RegisterSingletonInstance));
        private static readonly MethodInfo SetRoleMethod = typeof(IRegistrationConfiguration).GetMethod(nameof(IRegistrationConfiguration.SetRole));

        private readonly List<Type> _roles = new List<Type>();

        public ComponentRegistration(Type type, ComponentSource source, object instanceOrFactory)
        {
            Type = type;
            Source = source;
            InstanceOrFactory = instanceOrFactory;
            // Instances start as singletons and stay so.
            IsSingleton = source == ComponentSource.Instance;
        }

        public Type Type { get; }

        public ComponentSource Source { get; }

        public object InstanceOrFactory { get; }

        public bool IsSingleton { get; private set; }

        public IReadOnlyList<Type> Roles => _roles;

        public IComponentRegistration Singleton()
        {
            IsSingleton = true;
            return this;
        }

        public IComponentRegistration PerRequest()
        {
            // For an instance this keeps it a singleton; for types and factories it undoes
            // Singleton().
            IsSingleton = Source == ComponentSource.Instance;
            return this;
        }

        public IComponentRegistration As<T>()
        {
            // A role must be a base type or interface of the registered type. Repeating a role
            // adds it once, keeping the order of first use.
            if (!typeof(T).IsAssignableFrom(Type))
            {
                throw new ArgumentException($"{Type.FullName} cannot be registered as {typeof(T).FullName}.");
            }

            if (!_roles.Contains(typeof(T)))
            {
                _roles.Add(typeof(T));
            }

            return this;
        }

        public void ApplyTo(IContainerConfiguration configuration)
        {
            IRegistrationConfiguration registration;
            switch (Source)
            {
                case ComponentSource.Instance:
                    // Reflection wraps exceptions thrown by the container in
                    // TargetInvocationException.
                    registration = (IRegistrationConfiguration)RegisterInstanceMethod.MakeGenericMethod(Type).Invoke(configuration, new[] { InstanceOrFactory });
                    break;
                case ComponentSource.Factory:
                    registration = (IRegistrationConfiguration)RegisterFactoryMethod.MakeGenericMethod(Type).Invoke(configuration, new[] { InstanceOrFactory });
                    break;
                default:
                    registration = (IRegistrationConfiguration)RegisterTypeMethod.MakeGenericMethod(Type).Invoke(configuration, new object[0]);
                    break;
            }

            // Roles come after the registration call, because they are set on the configuration it
            // returns.
            foreach (var role in _roles)
            {
                SetRoleMethod.MakeGenericMethod(role).Invoke(registration, new object[0]);
            }

            // The lifetime is always set explicitly, so the container's own default never applies.
            if (IsSingleton)
            {
                registration.Singleton();
            }
            else
            {
                registration.PerRequest();
            }
        }
    }
}
