using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Data.FindingManagement.Client
{
    /// <summary>
    /// HTTP client of the finding data service ("FindingDataService/[action]"): pages of the findings of a patient or
    /// of a medium, and deleting a finding.
    /// </summary>
    public class FindingDataServiceClient : DataServiceClientBase<FindingDto>, IFindingDataService
    {
        public FindingDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "FindingDataService";

        /// <summary>
        /// The synchronous calls run the async ones through CallSynchronous. The cancellation token
        /// comes from CallSynchronous, not from the caller.
        /// </summary>
        public IList<FindingDto> GetAllFindingsByPatientId(int patientId, int pageSize, int pageIndex, bool includeDeleted)
            => AsyncExtensions.CallSynchronous(cancellationToken => GetAllFindingsByPatientIdAsync(patientId, pageSize, pageIndex, includeDeleted, cancellationToken));

        /// <summary>
        /// The action name and the owner's query parameter must match the controller's action and
        /// its parameter name. A mismatch makes the controller bind the id as 0.
        /// </summary>
        public Task<IList<FindingDto>> GetAllFindingsByPatientIdAsync(int patientId, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
            => GetFindingsAsync("GetAllFindingsByPatientId", "patientId", patientId, pageSize, pageIndex, includeDeleted, cancellationToken);

        public IList<FindingDto> GetAllFindingsByMediaId(int mediaId, int pageSize, int pageIndex, bool includeDeleted)
            => AsyncExtensions.CallSynchronous(cancellationToken => GetAllFindingsByMediaIdAsync(mediaId, pageSize, pageIndex, includeDeleted, cancellationToken));

        public Task<IList<FindingDto>> GetAllFindingsByMediaIdAsync(int mediaId, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
            => GetFindingsAsync("GetAllFindingsByMediaId", "mediaId", mediaId, pageSize, pageIndex, includeDeleted, cancellationToken);

        /// <summary>
        /// The key goes in the query string of the DELETE, not in a body. Only the headers are
        /// awaited, because the response is read only for its error status.
        /// </summary>
        public override async Task DeleteAsync(int key, CancellationToken cancellationToken)
        {
            var requestUri = QueryHelpers.AddQueryString($"{ServiceName}/Delete", "key", key.ToString(CultureInfo.InvariantCulture));
            using var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// One page of the findings of the owner (patient or medium) the action reads by; no body (none found) gives an
        /// empty list.
        /// </summary>
        private async Task<IList<FindingDto>> GetFindingsAsync(string action, string ownerParameter, int ownerKey, int pageSize, int pageIndex, bool includeDeleted,
            CancellationToken cancellationToken)
        {
            // A page size of 0 passes this check.
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");
            Assertion.IsTrue(pageIndex >= 0, "The pageIndex must not be negative.");

            var queryParams = new Dictionary<string, string>
            {
                [ownerParameter] = ownerKey.ToString(CultureInfo.InvariantCulture),
                ["pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture),
                ["pageIndex"] = pageIndex.ToString(CultureInfo.InvariantCulture),
                ["includeDeleted"] = includeDeleted.ToString(),
            };

            using var request = new HttpRequestMessage(HttpMethod.Get, QueryHelpers.AddQueryString($"{ServiceName}/{action}", queryParams));
            // Unlike DeleteAsync, the whole body is buffered before the call returns, because it
            // is deserialized below.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // A response with no content gives null, which becomes an empty list. A normal return
            // is therefore never null.
            return await response.GetContentResultAsync<List<FindingDto>>(Serializer).ConfigureAwait(false) ?? new List<FindingDto>();
        }
    }
}
