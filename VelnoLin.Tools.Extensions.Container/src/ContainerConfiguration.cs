using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Unity.Lifetime;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Tools.Extensions.Container
{
    /// <summary>
    /// Collects fluent registrations and applies them to a Unity container.
    /// </summary>
    internal sealed class ContainerConfiguration : IContainerConfiguration
    {
        /// <summary>
        /// Registrations are applied in the order they were added.
        /// </summary>
        private readonly List<RegistrationConfiguration> _registrations = new List<RegistrationConfiguration>();

        public IRegistrationConfiguration RegisterType<T>()
        {
            return Add(new RegistrationConfiguration(typeof(T), RegistrationSource.Type, null));
        }

        public IRegistrationConfiguration Register<T>(Func<T> factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            // The factory runs on every build; the lifetime manager decides whether its result is
            // reused.
            return Add(new RegistrationConfiguration(typeof(T), RegistrationSource.Factory, () => factory()));
        }

        public IRegistrationConfiguration RegisterSingletonInstance<T>(T instance)
        {
            // The instance is captured now and handed to the container when Apply runs.
            var registration = new RegistrationConfiguration(typeof(T), RegistrationSource.Instance, () => instance);
            registration.Singleton();
            return Add(registration);
        }

        public void Apply(IUnityContainer container)
        {
            foreach (var registration in _registrations)
            {
                registration.Apply(container);
            }
        }

        private IRegistrationConfiguration Add(RegistrationConfiguration registration)
        {
            _registrations.Add(registration);
            return registration;
        }
    }

    internal enum RegistrationSource
    {
        Type,
        Factory,
        Instance
    }

    internal enum RegistrationLifetime
    {
        PerRequest,
        Singleton,
        Scoped
    }

    internal sealed class RegistrationConfiguration : IRegistrationConfiguration
    {
        private readonly Type _type;
        private readonly RegistrationSource _source;
        private readonly Func<object> _create;
        private readonly List<Type> _roles = new List<Type>();
        private readonly List<KeyValuePair<Type, string>> _collectionRoles = new List<KeyValuePair<Type, string>>();
        private RegistrationLifetime _lifetime = RegistrationLifetime.PerRequest;

        public RegistrationConfiguration(Type type, RegistrationSource source, Func<object> create)
        {
            _type = type;
            _source = source;
            _create = create;
        }

        public IRegistrationConfiguration SetRole<TRole>()
        {
            // Setting the same role twice adds it once.
            if (!_roles.Contains(typeof(TRole)))
            {
                _roles.Add(typeof(TRole));
            }

            return this;
        }

        public IRegistrationConfiguration AddToRoles<TRole>(string key = null)
        {
            // Without a key, each call gets a fresh Guid name, so repeated calls add entries
            // instead of overwriting one. Two calls with the same key and role leave only the last
            // one applied in the container.
            _collectionRoles.Add(new KeyValuePair<Type, string>(typeof(TRole), string.IsNullOrEmpty(key) ? Guid.NewGuid().ToString() : key));
            return this;
        }

        public IRegistrationConfiguration Singleton()
        {
            _lifetime = RegistrationLifetime.Singleton;
            return this;
        }

        public IRegistrationConfiguration Scoped()
        {
            // An instance stays a singleton whatever lifetime is asked for later; only Singleton()
            // applies to it.
            _lifetime = _source == RegistrationSource.Instance ? RegistrationLifetime.Singleton : RegistrationLifetime.Scoped;
            return this;
        }

        public IRegistrationConfiguration PerRequest()
        {
            _lifetime = _source == RegistrationSource.Instance ? RegistrationLifetime.Singleton : RegistrationLifetime.PerRequest;
            return this;
        }

        public void Apply(IUnityContainer container)
        {
            if (_roles.Count == 0 && _collectionRoles.Count == 0)
            {
                // No role: the registration stands under its own type.
                RegisterCore(container, null);
                return;
            }

            // With roles, the registration stands under a private name and every role resolves that one
            // registration, so a singleton is the same instance under all roles. A type that already stands
            // registered under its own type keeps that registration (its constructor arguments and its one
            // instance): its roles resolve it.
            string coreName = null;
            // This is checked when Apply runs, so an earlier registration of the type under its
            // own name makes this one reuse it. Reuse happens only for type registrations;
            // factories and instances always get a private name.
            if (_source != RegistrationSource.Type || !container.Registrations.Any(r => r.RegisteredType == _type && r.Name == null))
            {
                coreName = "ows.fluent." + Guid.NewGuid();
                RegisterCore(container, coreName);
            }

            // When reusing, a role equal to the type itself is skipped. Registering it would
            // replace that registration with a factory that resolves itself.
            foreach (var role in _roles.Where(role => coreName != null || role != _type))
            {
                // Transient, so the role adds no caching of its own; the lifetime is that of the
                // resolved registration.
                container.RegisterFactory(role, null, (c, t, n) => c.Resolve(_type, coreName), new TransientLifetimeManager());
            }

            foreach (var collectionRole in _collectionRoles)
            {
                // Each entry is named, so resolving all of a role returns every type added to it.
                container.RegisterFactory(collectionRole.Key, collectionRole.Value, (c, t, n) => c.Resolve(_type, coreName), new TransientLifetimeManager());
            }
        }

        private void RegisterCore(IUnityContainer container, string name)
        {
            switch (_source)
            {
                case RegistrationSource.Instance:
                    // _create runs once, during Apply, and the container keeps that one instance.
                    container.RegisterInstance(_type, name, _create(), new ContainerControlledLifetimeManager());
                    break;
                case RegistrationSource.Factory:
                    // Each of the managers made below serves both factory and type registrations,
                    // so either cast holds.
                    container.RegisterFactory(_type, name, (c, t, n) => _create(), (IFactoryLifetimeManager)CreateLifetimeManager());
                    break;
                default:
                    // A null from-type registers the type under itself.
                    container.RegisterType(null, _type, name, (ITypeLifetimeManager)CreateLifetimeManager());
                    break;
            }
        }

        private LifetimeManager CreateLifetimeManager()
        {
            switch (_lifetime)
            {
                case RegistrationLifetime.Singleton:
                    return new ContainerControlledLifetimeManager();
                case RegistrationLifetime.Scoped:
                    // One instance per child container.
                    return new HierarchicalLifetimeManager();
                default:
                    return new TransientLifetimeManager();
            }
        }
    }
}
