/*
 * Runs speed tests on a remote health service and turns each into a rated PerformanceInfo. The
 * combined network-and-disk test times the whole download on this side, while the disk-read test
 * takes a duration reported in the response. Both look up their rating thresholds in
 * NetworkAndDiskSpeedTests by the test's KeyString. On any failure, both log the error and return
 * null.
 */
namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    using Microsoft.AspNetCore.WebUtilities;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.WebApi;
    using Evvovik.SystemHealth.Common;
    using Evvovik.SystemHealth.Configuration;
    using Evvovik.SystemHealth.Contracts;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Client to calculate network and disk speed
    /// </summary>
    public partial class SystemHealthClient : ClientBase
    {
        /// <summary>
        /// test network and disk speed
        /// </summary>
        public async Task<PerformanceInfo> TestDiskAndNetworkSpeedAsync(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            try
            {
                // AddQueryString on an empty base yields just "?bufferKey=..." with the value
                // escaped, which is appended to the service route.
                var path = $"{this.ServiceName}/RunNetworkAndDiskSpeedTest" + QueryHelpers.AddQueryString(String.Empty, "bufferKey", testConfig.BytesWithShortPostfix);
                // The clock starts before the request, so the elapsed time covers sending, the
                // fully buffered response (ResponseContentRead) and the copy below.
                var stopwatch = Stopwatch.StartNew();
                using (var response = await this.HttpClient.GetAsync(path, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    var stream = await response.GetContentStreamAsync(this.Serializer).ConfigureAwait(false);
                    var ms = new MemoryStream();
                    // Draining the content stream before stopping the clock makes the measurement
                    // include reading the entire payload.
                    stream.CopyTo(ms);
                    stopwatch.Stop();

                    ms.Dispose();
                    stream.Dispose();

                    return new PerformanceInfo()
                    {
                        MeasurementType = EnumMeasurementType.NetworkAndDiskSpeedTest,
                        Description = testConfig.KeyString,
                        TimeNeeded = stopwatch.Elapsed,
                        ResultState = this.GetRatingColor(stopwatch.Elapsed, this._config.NetworkAndDiskSpeedTests[testConfig.KeyString]),
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation or a KeyString missing from the threshold
                // dictionary, ends here, so callers must handle a null result.
                this._logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Test Disk read speed
        /// </summary>
        public async Task<PerformanceInfo> TestDiskReadSpeedAsync(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            try
            {
                var path = $"{this.ServiceName}/RunDiskReadSpeedTest" + QueryHelpers.AddQueryString(String.Empty, "bufferKey", testConfig.BytesWithShortPostfix);
                using (var response = await this.HttpClient.GetAsync(path, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    long result = await response.GetContentResultAsync<long>(this.Serializer).ConfigureAwait(false);

                    // The returned long is read as TimeSpan ticks of 100 ns, so 10,000,000 becomes
                    // one second; the local round trip is not timed.
                    var timeNeeded = new TimeSpan(result);
                    return new PerformanceInfo()
                    {
                        MeasurementType = EnumMeasurementType.DiskReadSpeedTest,
                        Description = testConfig.KeyString,
                        TimeNeeded = timeNeeded,
                        ResultState = this.GetRatingColor(timeNeeded, this._config.NetworkAndDiskSpeedTests[testConfig.KeyString]),
                    };
                }
            }
            catch (Exception ex)
            {
                this._logger.Error(ex);
                return null;
            }
        }
    }
}
