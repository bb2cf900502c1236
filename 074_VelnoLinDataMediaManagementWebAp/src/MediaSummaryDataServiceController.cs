/*
 * ASP.NET Core API controller that takes its media summary data service through constructor
 * injection and keeps it for the controller's lifetime.
 */
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.MediaManagement.Contracts;
using System;

namespace VelnoLin.Data.MediaManagement.WebApi {
    /// <summary>
    /// The route resolves to "MediaSummaryDataService/{action}", because the framework drops the
    /// "Controller" suffix.
    /// </summary>
    [ApiController] [Route("[controller]/[action]")]
    public class MediaSummaryDataServiceController : ControllerBase {
        private readonly IMediaSummaryDataService _mediaSummaryDataService;

        public MediaSummaryDataServiceController(IMediaSummaryDataService mediaSummaryDataService) {
            // Rejecting null here makes construction fail at once rather than on a later call.
            _mediaSummaryDataService = mediaSummaryDataService ?? throw new ArgumentNullException(nameof(mediaSummaryDataService));
        }
    }
}
