using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.ServiceModels
{
    /// <summary>
    /// The body of a media search: the query and the page asked for.
    /// </summary>
    public class SearchMediaBaseDto
    {
        public QueryList QueryList { get; set; }

        public int PageSize { get; set; }

        public int PageIndex { get; set; }
    }
}
