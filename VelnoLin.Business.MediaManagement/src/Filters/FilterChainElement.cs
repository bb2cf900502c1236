using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Filters
{
    /// <summary>
    /// One filter of a frame's filter chain with its own active state (a filter may stay in the
    /// chain switched off).
    /// </summary>
    public class FilterChainElement : IFilterChainElement
    {
        public FilterChainElement(IOwsViewFilter filter, bool isActive)
        {
            Filter = filter ?? throw new ArgumentNullException(nameof(filter));
            IsActive = isActive;
        }

        public IOwsViewFilter Filter { get; }

        public bool IsActive { get; set; }
    }
}
