/*
 * Clears the deletion tag on media, either for one medium or for every medium of a patient, by
 * sending a PUT with the id as a query parameter to a route under the service name and turning an
 * error status into an exception.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Data.MediaManagement.Client;

/// <inheritdoc cref="IMediaBaseDataService"/>
public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService
{
    /// <inheritdoc />
    public async Task RemoveDeletionTag(int mediumId, CancellationToken cancellationToken = default)
    {
        // The query key comes from nameof, so id 42 gives
        // "{ServiceName}/RemoveDeletionTag?mediumId=42".
        var uri = QueryHelpers.AddQueryString($"{ServiceName}/RemoveDeletionTag", nameof(mediumId), mediumId.ToString());
        using var request = new HttpRequestMessage(HttpMethod.Put, uri);
        // Returns once headers arrive, since nothing from a successful body is used.
        using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        // A success status ends the call with no result; the serializer is passed along for error
        // statuses.
        await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task RemoveDeletionTagForPatientMedia(int patientId, CancellationToken cancellationToken = default)
    {
        // The same pattern keyed "patientId", for example "?patientId=7".
        var uri = QueryHelpers.AddQueryString($"{ServiceName}/RemoveDeletionTagForPatientMedia", nameof(patientId), patientId.ToString());
        using var request = new HttpRequestMessage(HttpMethod.Put, uri);
        using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
    }

}
