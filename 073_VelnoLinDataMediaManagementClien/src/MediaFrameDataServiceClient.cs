using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// HTTP client of the media frame data service ("MediaFrameDataService/[action]"): the frames that show a medium,
    /// and deleting a frame.
    /// </summary>
    public class MediaFrameDataServiceClient : ClientBase, IMediaFrameDataService
    {
        public MediaFrameDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "MediaFrameDataService";

        /// <summary>
        /// The blocking form runs the async call without cancellation.
        /// </summary>
        public IList<MediaFrameDto> GetMediaFramesByMediaBaseGuid(Guid mediaBaseGuid)
            => AsyncExtensions.CallSynchronous<Guid, IList<MediaFrameDto>>(GetMediaFramesByMediaBaseGuidAsync, mediaBaseGuid, default);

        /// <summary>
        /// The frames that show the medium; no body (none) gives an empty list.
        /// </summary>
        public async Task<IList<MediaFrameDto>> GetMediaFramesByMediaBaseGuidAsync(Guid mediaBaseGuid, CancellationToken cancellationToken = default)
        {
            // The guid goes out in its hyphenated "D" format; AddQueryString escapes the value.
            var requestUri = QueryHelpers.AddQueryString($"{ServiceName}/GetMediaFramesByMediaBaseGuid", "mediaBaseGuid", mediaBaseGuid.ToString());
            using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            // ResponseContentRead buffers the whole body before returning, so the response can be
            // disposed right after parsing.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // A missing body becomes an empty list, so callers never get null.
            return await response.GetContentResultAsync<List<MediaFrameDto>>(Serializer).ConfigureAwait(false) ?? new List<MediaFrameDto>();
        }

        public void Delete(int key) => AsyncExtensions.CallSynchronous<int>(DeleteAsync, key, default);

        public async Task DeleteAsync(int key, CancellationToken cancellationToken = default)
        {
            // The invariant culture keeps the key plain digits with a "-" sign whatever the
            // locale.
            var requestUri = QueryHelpers.AddQueryString($"{ServiceName}/Delete", "key", key.ToString(CultureInfo.InvariantCulture));
            using var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            // Only the headers are needed, since a successful delete returns nothing to read.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

            // A non-success status throws, so a failed delete surfaces as an exception.
            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }
    }
}
