using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.MediaManagement.WebApi;

/// <summary>
/// The media frames: the CRUD actions of the base (the frame client deletes) and the frames that show a medium.
/// </summary>
[Route("[controller]/[action]")]
[ApiController]
public class MediaFrameDataServiceController : DataServiceControllerBase<MediaFrameDto> {
    private readonly IMediaFrameDataService _mediaFrameDataService;

    public MediaFrameDataServiceController(IDataServiceBase<MediaFrameDto> dataService, IMediaFrameDataService mediaFrameDataService, ILoggerService loggerService) : base(dataService, loggerService) {
        _mediaFrameDataService = mediaFrameDataService;
    }

    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpGet]
    public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid([FromQuery] Guid mediaBaseGuid) {
        return _mediaFrameDataService.GetMediaFramesByMediaBaseGuid(mediaBaseGuid);
    }
}

/// <summary>
/// The media workspaces: the CRUD actions of the base (the workspace client deletes).
/// </summary>
[Route("[controller]/[action]")]
[ApiController]
public class MediaWorkspaceDataServiceController : DataServiceControllerBase<MediaWorkspaceDto> {
    public MediaWorkspaceDataServiceController(IDataServiceBase<MediaWorkspaceDto> dataService, ILoggerService loggerService) : base(dataService, loggerService) {
    }
}
