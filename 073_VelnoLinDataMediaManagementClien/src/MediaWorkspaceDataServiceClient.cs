using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// HTTP client of the media workspace data service: deletes a stored workspace
    /// ("MediaWorkspaceDataService/Delete?key=...").
    /// </summary>
    public class MediaWorkspaceDataServiceClient : ClientBase, IMediaWorkspaceDataService
    {
        public MediaWorkspaceDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "MediaWorkspaceDataService";

        /// <summary>
        /// The synchronous form always passes a default token, so a caller of Delete cannot cancel
        /// the request.
        /// </summary>
        public void Delete(int key) => AsyncExtensions.CallSynchronous<int>(DeleteAsync, key, default);

        public async Task DeleteAsync(int key, CancellationToken cancellationToken = default)
        {
            // The key is formatted with the invariant culture and appended as an encoded query
            // value, so key 42 becomes "MediaWorkspaceDataService/Delete?key=42".
            var requestUri = QueryHelpers.AddQueryString($"{ServiceName}/Delete", "key", key.ToString(CultureInfo.InvariantCulture));
            using var request = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            // ResponseHeadersRead lets the call finish once the headers arrive, so no body is
            // buffered before the status check below.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }
    }
}
