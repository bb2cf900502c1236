using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace VelnoLin.Tools.Extensions.Container.Contracts.Extensions
{
    /// <summary>
    /// Registers WCF services with the container: <see cref="RegisterHost{TContract,TImplementation}"/> serves a
    /// contract from the container's implementation, <see cref="RegisterClientProxy{TContract}"/> makes the contract
    /// resolvable as a proxy to such a host. Host and proxy registered under the same name meet at
    /// <see cref="OwsServiceEndpoints.GetAddress"/> of that name unless an address is given.
    /// </summary>
    public static class OwsServiceRegistrationExtensions
    {
        /// <summary>
        /// Makes <typeparamref name="TContract"/> resolvable as a proxy of the service named <paramref name="name"/>:
        /// at <paramref name="address"/> if given, else at the client endpoint of that name in the application
        /// configuration, else at <see cref="OwsServiceEndpoints.GetAddress"/>. Each resolve gives a proxy whose calls
        /// go through a channel that is opened on the first call and replaced after it failed. The channel factory
        /// is held by a singleton registered under <paramref name="name"/>, so it is closed with the container.
        /// </summary>
        public static IOwsContainer RegisterClientProxy<TContract>(this IOwsContainer container, string name, Uri address = null)
            where TContract : class
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A service needs a name.", nameof(name));
            }

            Func<ChannelFactory<TContract>> createFactory;
            if (address == null && OwsServiceEndpoints.IsClientEndpointConfigured(name))
            {
                createFactory = () => new ChannelFactory<TContract>(name);
            }
            else
            {
                var endpointAddress = address ?? OwsServiceEndpoints.GetAddress(name);
                var binding = OwsServiceEndpoints.CreateBinding(endpointAddress);
                createFactory = () => new ChannelFactory<TContract>(binding, new EndpointAddress(endpointAddress));
            }

            var channelSource = new ClientChannelSource<TContract>(createFactory);
            container.RegisterSingletonInstance(name, channelSource);
            container.Fluent(c => c.Register(() => (TContract)new ServiceChannelProxy<TContract>(channelSource).GetTransparentProxy()));
            return container;
        }

        /// <summary>
        /// Serves <typeparamref name="TContract"/> under the name <paramref name="name"/>: opens a service host whose
        /// calls go to instances of <typeparamref name="TImplementation"/> resolved from the container (so the
        /// container's registration decides whether all calls share one instance); a single-instance service
        /// (<see cref="InstanceContextMode.Single"/>) is resolved once, when the host opens. The host listens at
        /// <paramref name="address"/> if given, else at the endpoints the application configuration defines for
        /// <typeparamref name="TImplementation"/>, else at <see cref="OwsServiceEndpoints.GetAddress"/>. The host is
        /// registered as a singleton under <paramref name="name"/>, so it is closed with the container.
        /// </summary>
        public static IOwsContainer RegisterHost<TContract, TImplementation>(this IOwsContainer container, string name, Uri address = null)
            where TImplementation : TContract
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A service needs a name.", nameof(name));
            }

            // A single-instance service is hosted with its one instance from the container, as WCF hosts a singleton, so
            // it exists from the host's opening on, not from the first call.
            var single = typeof(TImplementation).GetCustomAttribute<ServiceBehaviorAttribute>()?.InstanceContextMode == InstanceContextMode.Single;
            var host = single ? new ServiceHost(container.Resolve(typeof(TImplementation))) : new ServiceHost(typeof(TImplementation));
            if (address != null || !OwsServiceEndpoints.IsServiceConfigured(typeof(TImplementation)))
            {
                var endpointAddress = address ?? OwsServiceEndpoints.GetAddress(name);
                host.AddServiceEndpoint(typeof(TContract), OwsServiceEndpoints.CreateBinding(endpointAddress), endpointAddress);
            }

            if (!single)
            {
                host.Description.Behaviors.Add(new ContainerInstanceBehavior(container, typeof(TImplementation)));
            }

            try
            {
                host.Open();
            }
            catch
            {
                host.Abort();
                throw;
            }

            container.RegisterSingletonInstance(name, host);
            return container;
        }

        /// <summary>
        /// Lets the service's endpoints take their instances from the container.
        /// </summary>
        private sealed class ContainerInstanceBehavior : IServiceBehavior, IInstanceProvider
        {
            private readonly IOwsContainer _container;
            private readonly Type _implementationType;

            public ContainerInstanceBehavior(IOwsContainer container, Type implementationType)
            {
                _container = container;
                _implementationType = implementationType;
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
                Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (var channelDispatcherBase in serviceHostBase.ChannelDispatchers)
                {
                    if (channelDispatcherBase is ChannelDispatcher channelDispatcher)
                    {
                        foreach (var endpointDispatcher in channelDispatcher.Endpoints)
                        {
                            endpointDispatcher.DispatchRuntime.InstanceProvider = this;
                        }
                    }
                }
            }

            public object GetInstance(InstanceContext instanceContext)
            {
                return _container.Resolve(_implementationType);
            }

            public object GetInstance(InstanceContext instanceContext, Message message)
            {
                return GetInstance(instanceContext);
            }

            public void ReleaseInstance(InstanceContext instanceContext, object instance)
            {
                _container.Teardown(instance);
            }
        }
    }
}
