/*
 * Exposes LowPassFilter with "LowPassFilter" as both name and key; CreateFilter disregards
 * filterParameters and returns a new instance every call.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    public class LowPassFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => "LowPassFilter";
        public string Key => Name;
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            return new LowPassFilter();
        }
    }
}
