using System.Collections.Generic;
using System.Threading;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// Media queries answered page by page through the media base data service.
    /// </summary>
    public class MediaQueryDataService : IMediaQueryDataService
    {
        private const int PageSize = 100;

        private readonly IMediaBaseDataService _mediaBaseDataService;

        public MediaQueryDataService(IMediaBaseDataService mediaBaseDataService)
        {
            _mediaBaseDataService = mediaBaseDataService;
        }

        public IList<MediaBaseDto> GetAllFromPatientByKey(int patientKey, QueryList filter, CancellationToken cancellationToken)
        {
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);
            // The filter is ANDed with the patient key as a nested query list.
            if (filter != null)
                query.AddSubQueryList(filter);

            var result = new List<MediaBaseDto>();
            // Pages are fetched until one comes back short. 250 media take pages 0, 1 and 2 (100,
            // 100, 50). With exactly 200, a third, empty page is needed to stop.
            for (var pageIndex = 0; ; pageIndex++)
            {
                // Blocks on each page in turn, and passes cancellation on to the search.
                var page = _mediaBaseDataService.SearchMediaBaseDtosAsync(query, PageSize, pageIndex, cancellationToken).GetAwaiter().GetResult();
                result.AddRange(page);
                if (page.Count < PageSize)
                    return result;
            }
        }
    }
}
