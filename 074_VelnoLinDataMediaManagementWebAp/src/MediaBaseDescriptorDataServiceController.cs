using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Data.MediaManagement.WebApi;

/// <summary>
/// The media descriptors: the CRUD actions of the base, every descriptor, and one by its logical name (in the path).
/// </summary>
[Route("[controller]/[action]")]
[ApiController]
public class MediaBaseDescriptorDataServiceController : DataServiceControllerBase<MediaBaseDescriptorDto> {
    private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;

    public MediaBaseDescriptorDataServiceController(IMediaBaseDescriptorDataService mediaBaseDescriptorDataService, ILoggerService loggerService) : base(mediaBaseDescriptorDataService, loggerService) {
        // The service is kept under its own interface so the actions below can call GetAllAsync
        // and GetByLogicalNameAsync.
        _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
    }

    /// <summary>
    /// ASP.NET Core binds the token to the request's abort signal, so a dropped connection cancels
    /// the lookup.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpGet]
    public async Task<IList<MediaBaseDescriptorDto>> GetAll(CancellationToken cancellationToken) {
        return await _mediaBaseDescriptorDataService.GetAllAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// This path is appended to the controller route, giving
    /// "MediaBaseDescriptorDataService/GetByLogicalName/{logicalName}". A null result from the
    /// service is sent as 204 with no body.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [ProducesResponseType(500)]
    [HttpGet("{logicalName}")]
    public async Task<MediaBaseDescriptorDto> GetByLogicalName(string logicalName, CancellationToken cancellationToken) {
        return await _mediaBaseDescriptorDataService.GetByLogicalNameAsync(logicalName, cancellationToken).ConfigureAwait(false);
    }
}
