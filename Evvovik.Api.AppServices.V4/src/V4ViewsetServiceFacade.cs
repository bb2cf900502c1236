using System.Linq;
using System.Web.Http;
using Evvovik.Api.AppServices.V4.Types.Media;
using Evvovik.Api.AppServicesTools.Framework;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;

namespace Evvovik.Api.AppServices.V4
{
    /// <summary>
    /// Version 4 of the viewset service: a viewset with the images its viewboxes show, as the SIDEXIS link server asks
    /// for it to mark the media of a viewset.
    /// </summary>
    [RoutePrefix("v4/viewset")]
    public class V4ViewsetServiceFacade : ApiController
    {
        private readonly IViewsetQueryService _viewsetQueryService;

        public V4ViewsetServiceFacade(IViewsetQueryService viewsetQueryService)
        {
            _viewsetQueryService = viewsetQueryService;
        }

        /// <summary>
        /// The viewset stored as the medium <paramref name="viewsetId"/>: its images (the viewset's scan itself, which the
        /// query names first, is no viewbox).
        /// </summary>
        [HttpGet]
        [Route("{viewsetId}")]
        public ViewsetInstanceInfo Get(string viewsetId)
        {
            var viewsetGuid = Transform.ToGuid(viewsetId, "viewsetId").Value;
            try
            {
                return new ViewsetInstanceInfo
                {
                    Id = viewsetGuid,
                    Viewboxes = _viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(viewsetGuid)
                        .Skip(1)
                        .Select(image => new ViewboxInfo { AssociatedImage = image })
                        .ToArray()
                };
            }
            catch (MissingMbmException)
            {
                throw this.NotFoundException(viewsetGuid);
            }
        }
    }
}
