using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Filters
{
    /// <summary>
    /// Finds view filters through the filter factories the filter modules register in the container:
    /// the factory whose name (or key) is the handle's name makes the filter from the handle.
    /// </summary>
    public class FilterLocator : IFilterLocator
    {
        private readonly IOwsContainer _container;

        public FilterLocator(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public bool HasFilter(IFilterHandle filterHandle)
        {
            return TryGetFactory(filterHandle) != null;
        }

        /// <summary>
        /// A new filter for the handle, or null when no factory takes it.
        /// </summary>
        public IOwsViewFilter TryGetViewFilterInstance(IFilterHandle filterHandle)
        {
            return TryGetFactory(filterHandle)?.CreateFilter(filterHandle);
        }

        private IOwsFilterFactory<IOwsViewFilter> TryGetFactory(IFilterHandle filterHandle)
        {
            if (filterHandle?.Name == null)
            {
                return null;
            }

            return _container.ResolveAll<IOwsFilterFactory<IOwsViewFilter>>()
                             .FirstOrDefault(factory => factory != null && (factory.Name == filterHandle.Name || factory.Key == filterHandle.Name));
        }
    }
}
