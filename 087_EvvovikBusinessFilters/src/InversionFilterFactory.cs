/*
 * Exposes InversionFilter under the name and key "InversionFilter"; CreateFilter ignores
 * filterParameters and builds a fresh instance per call.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    public class InversionFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => "InversionFilter";
        public string Key => Name;
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            return new InversionFilter();
        }
    }
}
