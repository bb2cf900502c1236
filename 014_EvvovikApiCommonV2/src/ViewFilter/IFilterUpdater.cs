/*
 * Single-method interface that signals the invalidation of a filter.
 */
namespace Evvovik.Api.Common.V2.ViewFilter
{
    public interface IFilterUpdater
    {
        void InvalidateFilter();
    }
}
