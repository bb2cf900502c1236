/*
 * Delegate that builds a view filter from the IFilterUpdater passed to it.
 */
namespace Evvovik.Api.Common.V2.ViewFilter
{
    public delegate IViewFilter FilterFactory(IFilterUpdater filterUpdater);
}
