// Stands in for EasyNetQ.DI of the older EasyNetQ API (IServiceRegister, IServiceResolver,
// Lifetime): the registrations RabbitHutch.CreateBus takes to replace a bus service.
using System;
using System.Collections.Generic;

namespace EasyNetQ.DI
{
    public enum Lifetime
    {
        Singleton,
        AlwaysNew,
    }

    /// <summary>Resolves a registered service.</summary>
    public interface IServiceResolver
    {
        TService Resolve<TService>() where TService : class;
    }

    /// <summary>Registers the factory of a service the bus uses.</summary>
    public interface IServiceRegister
    {
        IServiceRegister Register<TService>(Func<IServiceResolver, TService> factory, Lifetime lifetime = Lifetime.Singleton)
            where TService : class;
    }

    /// <summary>
    /// The registrations of one bus; the last registration of a service wins.
    /// </summary>
    internal sealed class ServiceContainer : IServiceRegister, IServiceResolver
    {
        private readonly Dictionary<Type, (Func<IServiceResolver, object> Factory, Lifetime Lifetime)> _registrations =
            new Dictionary<Type, (Func<IServiceResolver, object>, Lifetime)>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        public IServiceRegister Register<TService>(Func<IServiceResolver, TService> factory, Lifetime lifetime = Lifetime.Singleton)
            where TService : class
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            _registrations[typeof(TService)] = (resolver => factory(resolver), lifetime);
            _singletons.Remove(typeof(TService));
            return this;
        }

        public TService Resolve<TService>() where TService : class
        {
            if (!_registrations.TryGetValue(typeof(TService), out var registration))
                return null;

            if (registration.Lifetime == Lifetime.AlwaysNew)
                return (TService)registration.Factory(this);

            if (!_singletons.TryGetValue(typeof(TService), out var instance))
            {
                instance = registration.Factory(this);
                _singletons[typeof(TService)] = instance;
            }

            return (TService)instance;
        }
    }
}
