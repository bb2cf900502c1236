/*
 * Exposes CLAHEFilter under the name and key "CLAHEFilter"; CreateFilter ignores its parameters
 * and returns a new filter each call.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    public class CLAHEFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => "CLAHEFilter";
        public string Key => Name;
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            return new CLAHEFilter();
        }
    }
}
