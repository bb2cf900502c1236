/*
 * Implements IServiceLocator by passing every Resolve call straight to the wrapped container, so
 * its results follow whatever the container has registered.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Common.V2.Settings;


namespace Evvovik.Api.Common.V2.Internal
{
    class ServiceLocator : IServiceLocator
    {
        private readonly IOwsContainer _container;

        public ServiceLocator(IOwsContainer container)
        {
            _container = container;
        }

        public T Resolve<T>() 
        {
            return _container.Resolve<T>();
        }
    }
}
