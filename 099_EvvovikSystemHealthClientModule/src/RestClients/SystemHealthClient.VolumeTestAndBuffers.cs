/*
 * Measures how fast a volume can be read through the volume service, and asks the remote service
 * to prepare its health-test buffers. The read test first calls the service to clear its file
 * cache for the file's path, then times loading the volume and copying it into memory. The result
 * comes back as a PerformanceInfo. Failures are logged and turned into null or false instead of
 * being thrown.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Business.MediaManagement.Contracts;

namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    public partial class SystemHealthClient : ClientBase
    {
        public async Task<PerformanceInfo> VolumeFileWriteTest(MediaBaseDto mediaBaseDto, IVolumeService volumeService, CompressionMode compressionMode, CancellationToken cancellationToken)
        {
            try
            {
                var url = $"{this.ServiceName}/ClearFileCache";
                // AddQueryString URL-encodes the file path as the virtualPath parameter.
                url = QueryHelpers.AddQueryString(url, "virtualPath", mediaBaseDto.FilePath);
                // The cache clear is awaited before the stopwatch starts, so its duration is not
                // counted in TimeNeeded. An error status throws and ends in the general catch,
                // which returns null.
                using (var response = await this.HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    await response.ThrowOnErrorStatusCodeAsync(this.Serializer).ConfigureAwait(false);
                }

                // The timing covers both the LoadVolume call and the full copy into memory.
                var stopWatch = Stopwatch.StartNew();

                // Perform the actual test
                await SystemHealthClient.CopyToMemoryStreamAsync(
                    volumeService.LoadVolume(mediaBaseDto.FilePath, mediaBaseDto.Key, compressionMode),
                    cancellationToken).ConfigureAwait(false);

                stopWatch.Stop();

                // On success ResultState is left null, so judging the measured time is up to the
                // caller.
                return new PerformanceInfo()
                {
                    MeasurementType = EnumMeasurementType.FileSystemReadRequest,
                    Description = compressionMode.ToString(),
                    TimeNeeded = stopWatch.Elapsed,
                    ResultState = null
                };
            }
            catch (System.OperationCanceledException)
            {
                // HttpClient timeouts also raise an OperationCanceledException subtype, so they
                // end up here as "Canceled".
                return new PerformanceInfo()
                {
                    MeasurementType = EnumMeasurementType.FileSystemReadRequest,
                    Description = compressionMode.ToString(),
                    Error = "Canceled",
                    ResultState = EnumSystemHealthState.Unknown
                };
            }
            catch (System.Exception ex)
            {
                this._logger.Error(ex);

                // Callers must handle a null result for any failure other than cancellation.
                return null;
            }
        }

        public async Task<bool> PrepareHealthTestBuffers(CancellationToken cancellationToken)
        {
            var url = $"{this.ServiceName}/PrepareHealthTestBuffers";

            try
            {
                using (var response = await this.HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    // The service's boolean is returned as is. Failures, including cancellation,
                    // are logged and give false, so callers cannot tell a refusal from an error.
                    return await response.GetContentResultAsync<bool>(this.Serializer).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this._logger.Error(ex);

                return false;
            }
        }
    }
}
