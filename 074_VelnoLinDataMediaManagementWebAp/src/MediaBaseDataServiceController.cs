/*
 * Exposes media base data operations over HTTP as an ASP.NET Core API controller. Each action
 * binds its arguments from the query string or the JSON body and passes them, with the request's
 * cancellation token, to one method of the injected media base data service. It returns that
 * method's result unchanged. The same service instance is also handed to the generic base
 * controller, so both layers share it.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.MediaManagement.WebApi;

/// <summary>
/// The route template turns each action name into a path segment, so PUT
/// MediaBaseDataService/AddDeletionTag?mediumId=5 reaches AddDeletionTag. ApiController turns on
/// automatic binding-source inference and automatic 400 responses for invalid models.
/// </summary>
[Route("[controller]/[action]")]
[ApiController]
public class MediaBaseDataServiceController : DataServiceControllerBase<MediaBaseDto> {
    /// <summary>
    /// Kept as the media-specific interface so that this controller can call operations that the
    /// generic base type does not expose.
    /// </summary>
    private readonly IMediaBaseDataService _mediaBaseDataService;

    /// <inheritdoc />
    public MediaBaseDataServiceController(IMediaBaseDataService mediaBaseDataService, ILoggerService loggerService) : base(mediaBaseDataService, loggerService) {
        // This check runs only after the base constructor has already received the same argument.
        _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
    }

    /// <summary>
    /// Add a deletion tag to a MediaBase (and its associated Media files).
    /// </summary>
    /// <param name="mediumId">MediaBase identifier.</param>
    /// <param name="cancellationToken">propagates notification that operations should be canceled</param>
    /// <returns>Task that will complete when the response is received.</returns>
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPut]
    public async Task AddDeletionTag([FromQuery] int mediumId, CancellationToken cancellationToken) {
        // A missing mediumId binds as 0 rather than failing. A Task-only action answers 200 with
        // an empty body once the service call completes.
        await _mediaBaseDataService.AddDeletionTagAsync(mediumId, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Patient-wide form of AddDeletionTag. It tags the media selected by patientId rather than a
    /// single medium.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPut]
    public async Task AddDeletionTagForPatientMedia([FromQuery] int patientId, CancellationToken cancellationToken) {
        // ConfigureAwait(false) avoids resuming on a captured context, which ASP.NET Core does not
        // need.
        await _mediaBaseDataService.AddDeletionTagForPatientMediaAsync(patientId, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpGet]
    public async Task<int> Count([FromQuery] int patientId, CancellationToken cancellationToken) {
        // The service's integer count is returned as the JSON response body.
        return await _mediaBaseDataService.GetPatientMediaCountAsync(patientId, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Remove a deletion tag from a MediaBase (and its associated Media files).
    /// </summary>
    /// <param name="mediumId">MediaBase identifier.</param>
    /// <param name="cancellationToken">propagates notification that operations should be canceled</param>
    /// <returns>Task that will complete when the response is received.</returns>
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPut]
    public async Task RemoveDeletionTag([FromQuery] int mediumId, CancellationToken cancellationToken) {
        await _mediaBaseDataService.RemoveDeletionTagAsync(mediumId, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the single-medium variant, this one declares only 200 and 500 as response types.
    /// </summary>
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpPut]
    public async Task RemoveDeletionTagForPatientMedia([FromQuery] int patientId, CancellationToken cancellationToken) {
        // Reverses AddDeletionTagForPatientMedia for the same patientId.
        await _mediaBaseDataService.RemoveDeletionTagForPatientMediaAsync(patientId, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpPost]
    public async Task<IList<MediaBaseDto>> Search([FromBody] QueryList queryList, [FromQuery] int pageSize, [FromQuery] int pageIndex, CancellationToken cancellationToken) {
        // The filter comes from the body and the paging values come from the query. All of them
        // reach the service unchanged, so this action adds no checks on page size or index.
        return await _mediaBaseDataService.SearchMediaBaseDtosAsync(queryList, pageSize, pageIndex, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    [HttpPost]
    public async Task<IList<MediaBaseDto>> SearchByOderIds([FromBody] List<int> orderIds, CancellationToken cancellationToken) {
        // The order identifiers are read as a JSON array from the request body.
        return await _mediaBaseDataService.SearchMediaByOrderIdsAsync(orderIds, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPost]
    public async Task<bool> DoesMediumExist([FromBody] QueryList predicate, CancellationToken cancellationToken) {
        // The predicate arrives as a serialized QueryList in the body, so a POST is used even
        // though this is a lookup.
        return await _mediaBaseDataService.DoesMediumExistAsync(predicate, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPost]
    public async Task<IEnumerable<Guid>> GetGuids([FromBody] QueryList predicate, CancellationToken cancellationToken) {
        // Takes the same kind of predicate as GetIds, but returns GUIDs instead of integer
        // identifiers.
        return await _mediaBaseDataService.GetGuidsAsync(predicate, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPost]
    public async Task<IEnumerable<int>> GetIds([FromBody] QueryList predicate, CancellationToken cancellationToken) {
        return await _mediaBaseDataService.GetIdsAsync(predicate, cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [HttpPost]
    public async Task<int?> TryGetOrderIdByGuid([FromBody] Guid mediumGuid, CancellationToken cancellationToken) {
        // The Guid is sent as a JSON string body. When the service returns null, ASP.NET Core's
        // default formatters reply 204 No Content rather than a JSON null.
        return await _mediaBaseDataService.TryGetOrderIdByGuidAsync(mediumGuid, cancellationToken).ConfigureAwait(false);
    }
}
