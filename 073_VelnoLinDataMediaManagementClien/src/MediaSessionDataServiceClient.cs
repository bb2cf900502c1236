using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// HTTP client of the media session data service. A session travels with its workspaces. Reading by key or guid,
    /// the pages, saving and deleting go to the actions of the data service controllers ("MediaSessionDataService/Save",
    /// "MediaSessionDataService/Delete?key=...", ...) through the configured HTTP client; the patient's sessions to
    /// "MediaSessionDataService/GetAllByPatientGuid". The blocking forms are the data service base's.
    /// </summary>
    public class MediaSessionDataServiceClient : DataServiceClientBase<MediaSessionDto>, IMediaSessionDataService
    {
        public MediaSessionDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "MediaSessionDataService";

        /// <summary>
        /// The blocking form takes its cancellation token from CallSynchronous.
        /// </summary>
        public IList<MediaSessionDto> GetAllByPatientGuid(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted)
            => AsyncExtensions.CallSynchronous(cancellationToken => GetAllByPatientGuidAsync(patientGuid, pageIndex, pageSize, includeDeleted, cancellationToken));

        /// <summary>
        /// One page of the patient's sessions; no body (none found) gives an empty list.
        /// </summary>
        public async Task<IList<MediaSessionDto>> GetAllByPatientGuidAsync(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted, CancellationToken cancellationToken = default)
        {
            // Negative page values are rejected before any request is built.
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");
            Assertion.IsTrue(pageIndex >= 0, "The pageIndex must not be negative.");

            var queryParams = new Dictionary<string, string>
            {
                ["patientGuid"] = patientGuid.ToString(),
                ["pageIndex"] = pageIndex.ToString(CultureInfo.InvariantCulture),
                ["pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture),
                ["includeDeleted"] = includeDeleted.ToString(),
            };

            // AddQueryString escapes each value and joins the parameters in the dictionary's
            // order.
            using var request = new HttpRequestMessage(HttpMethod.Get, QueryHelpers.AddQueryString($"{ServiceName}/GetAllByPatientGuid", queryParams));
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // A missing body becomes an empty list, so callers never get null.
            return await response.GetContentResultAsync<List<MediaSessionDto>>(Serializer).ConfigureAwait(false) ?? new List<MediaSessionDto>();
        }

        /// <summary>
        /// Stores the session with its workspaces; the service's reply is the session as stored (keys set).
        /// </summary>
        public override async Task<MediaSessionDto> SaveAsync(MediaSessionDto item, CancellationToken cancellationToken)
        {
            // Validation runs before anything is sent.
            Validate(item);

            using var request = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/Save");
            // Written with the same serializer that reads the reply.
            request.Content = Serializer.SerializeToStreamContent(item);
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<MediaSessionDto>(Serializer).ConfigureAwait(false);
        }

        public override async Task DeleteAsync(int key, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(HttpMethod.Delete, QueryHelpers.AddQueryString($"{ServiceName}/Delete", "key", key.ToString(CultureInfo.InvariantCulture)));
            // Only the headers are needed, since a successful delete returns nothing to read.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

            // A non-success status throws, so a failed delete surfaces as an exception.
            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// The stored session with the key, or null (no body) when there is none.
        /// </summary>
        public override Task<MediaSessionDto> GetByKeyAsync(int key, CancellationToken cancellationToken)
            => GetAsync<MediaSessionDto>(QueryHelpers.AddQueryString($"{ServiceName}/GetByKey", "key", key.ToString(CultureInfo.InvariantCulture)), cancellationToken);

        /// <summary>
        /// The guid goes out in its hyphenated "D" format.
        /// </summary>
        public override Task<MediaSessionDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken)
            => GetAsync<MediaSessionDto>(QueryHelpers.AddQueryString($"{ServiceName}/GetByGuid", "guid", guid.ToString()), cancellationToken);

        /// <summary>
        /// The page values are not checked here, unlike in GetAllByPatientGuidAsync.
        /// </summary>
        public override async Task<List<MediaSessionDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
        {
            var queryParams = new Dictionary<string, string>
            {
                ["pageIndex"] = pageIndex.ToString(CultureInfo.InvariantCulture),
                ["pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture),
            };

            // Goes to the "Get" action; a missing body becomes an empty list.
            return await GetAsync<List<MediaSessionDto>>(QueryHelpers.AddQueryString($"{ServiceName}/Get", queryParams), cancellationToken).ConfigureAwait(false)
                   ?? new List<MediaSessionDto>();
        }

        /// <summary>
        /// Shared by the single and paged reads. The body is buffered before the response is
        /// disposed, and the result may be null when there is no body.
        /// </summary>
        private async Task<T> GetAsync<T>(string requestUri, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<T>(Serializer).ConfigureAwait(false);
        }
    }
}
