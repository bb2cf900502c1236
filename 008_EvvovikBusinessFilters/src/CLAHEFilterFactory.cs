/*
 * Supplies a new CLAHEFilter on each call under the name "CLAHEFilter". The passed handle is never
 * read.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    public class CLAHEFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => "CLAHEFilter";
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            return new CLAHEFilter();
        }
    }
}
