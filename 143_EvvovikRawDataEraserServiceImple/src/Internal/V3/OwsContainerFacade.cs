using Evvovik.Api.RawDataEraser.V3;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V3
{
    /// <summary>
    /// Lets the plug-in resolve services from the host container it wraps.
    /// </summary>
    internal class OwsContainerFacade : IOwsContainerFacade
    {
        private readonly IOwsContainer _container;

        public OwsContainerFacade(IOwsContainer container)
        {
            _container = container;
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
