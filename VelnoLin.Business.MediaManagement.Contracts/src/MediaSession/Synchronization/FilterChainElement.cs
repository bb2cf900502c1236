using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Synchronization
{
    /// <summary>
    /// One filter of a frame's filter chain; the active state is the filter's own.
    /// </summary>
    internal sealed class FilterChainElement : IFilterChainElement
    {
        public FilterChainElement(IOwsViewFilter filter, bool isActive)
        {
            Filter = filter ?? throw new ArgumentNullException(nameof(filter));
            Filter.IsActive = isActive;
        }

        public IOwsViewFilter Filter { get; }

        public bool IsActive
        {
            get => Filter.IsActive;
            set => Filter.IsActive = value;
        }
    }
}
