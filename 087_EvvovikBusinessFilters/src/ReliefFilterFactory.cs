/*
 * Exposes ReliefFilter with "ReliefFilter" as both name and key; CreateFilter disregards
 * filterParameters and returns a new instance per call.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    public class ReliefFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => "ReliefFilter";
        public string Key => Name;
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            return new ReliefFilter();
        }
    }
}
