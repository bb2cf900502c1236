/*
 * Exposes MedianFilter under the name and key "MedianFilter"; CreateFilter ignores
 * filterParameters and builds a fresh instance each time.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    public class MedianFilterFactory : IOwsFilterFactory<IOwsViewFilter>
    {
        public string Name => "MedianFilter";
        public string Key => Name;
        public IOwsViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            return new MedianFilter();
        }
    }
}
