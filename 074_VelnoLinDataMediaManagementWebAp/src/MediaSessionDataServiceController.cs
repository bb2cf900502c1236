using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.MediaManagement.WebApi;

/// <summary>
/// The media sessions (each with its workspaces): the CRUD actions of the base and the sessions of a patient.
/// </summary>
[Route("[controller]/[action]")]
[ApiController]
public class MediaSessionDataServiceController : DataServiceControllerBase<MediaSessionDto> {
    private readonly IMediaSessionDataService _mediaSessionDataService;

    public MediaSessionDataServiceController(IMediaSessionDataService mediaSessionDataService, ILoggerService loggerService) : base(mediaSessionDataService, loggerService) {
        _mediaSessionDataService = mediaSessionDataService;
    }

    /// <summary>
    /// All four values come from the query string and go to the service unchanged. The call is
    /// synchronous and takes no cancellation token, so an aborted request does not stop it.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpGet]
    public IList<MediaSessionDto> GetAllByPatientGuid([FromQuery] Guid patientGuid, [FromQuery] int pageIndex, [FromQuery] int pageSize, [FromQuery] bool includeDeleted) {
        return _mediaSessionDataService.GetAllByPatientGuid(patientGuid, pageIndex, pageSize, includeDeleted);
    }
}
