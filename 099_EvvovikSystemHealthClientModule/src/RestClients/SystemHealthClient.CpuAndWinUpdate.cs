/*
 * Fetches two system-health values over HTTP from endpoints under ServiceName, passing the
 * caller's cancellation token to each request. The CPU reading is deserialized through the shared
 * Serializer, while the Windows update info is returned as raw response text. Each response is
 * disposed when its method ends.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using PerformanceInfo = Evvovik.SystemHealth.Contracts.PerformanceInfo;

namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    /// <summary>
    /// Client used to access the Evvovik.SystemHealth.Services.
    /// </summary>
    public partial class SystemHealthClient : ClientBase
    {
        /// <summary>
        /// Retrieves the CPU utilization
        /// </summary>
        public async Task<double> GetCpuUtilizationAsync(CancellationToken cancellationToken)
        {
            // ResponseContentRead makes the await finish only after the whole body is buffered;
            // the response stays undisposed until the value below has been read.
            using var response = await HttpClient.GetAsync($"{ServiceName}/GetCpuUtilizationAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            // The content is read as float and implicitly widened to the declared double result.
            return await response.GetContentResultAsync<float>(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieves the information about the last Windows update
        /// </summary>
        public async Task<string> GetLastWinUpdateInfoAsync(CancellationToken cancellationToken)
        {
            using var response = await HttpClient.GetAsync($"{ServiceName}/GetLastWinUpdateInfoAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            // The body is returned verbatim without going through Serializer.
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
