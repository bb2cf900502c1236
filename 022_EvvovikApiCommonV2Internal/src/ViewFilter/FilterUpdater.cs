/*
 * Lets API code force a view filter to refresh; AssociatedFilter must be set before
 * InvalidateFilter is called.
 */
using Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    class FilterUpdater : IFilterUpdater
    {
        internal WrappingViewFilter AssociatedFilter { get; set; }

        public void InvalidateFilter()
        {
            AssociatedFilter.Invalidate();
        }
    }
}
