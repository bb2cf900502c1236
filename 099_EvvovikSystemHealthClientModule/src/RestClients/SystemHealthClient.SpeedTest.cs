/*
 * Two calls to the network speed-test endpoint that download a server-held buffer chosen by the
 * configured size key. RunSpeedTest only fetches and discards the data, while GetSpeedTestResult
 * times the same download and turns the duration into a rated PerformanceInfo.
 */
using VelnoLin.Tools.Extensions.WebApi;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Sidexis.PatientDb;
using Evvovik.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Communication;
using Evvovik.SystemHealth.Contracts;
using Evvovik.SystemHealth.Contracts.ClientInterface;


namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    public partial class SystemHealthClient : ClientBase
    {

        /// <summary>
        /// Returns true whenever no exception escapes, so failures reach the caller as exceptions,
        /// and any timing is left to the caller.
        /// </summary>
        public async Task<bool> RunSpeedTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            var url = ServiceName + "/RunNetworkSpeedTest";

            string buffertKey = testConfig.BytesWithShortPostfix;

            // With ResponseContentRead, GetAsync completes only after the whole body is buffered,
            // so awaiting it covers the full transfer.
            using (var response = await HttpClient.GetAsync(url + $"?bufferKey={buffertKey}", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            using (var downloadStream = await response.GetContentStreamAsync(Serializer).ConfigureAwait(false))
            {
                // Empty, the measurement of the time should be enough
            }

            return true;
        }




        public async Task<PerformanceInfo> GetSpeedTestResult(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            
            PerformanceInfo result = null;

            var url = ServiceName + "/RunNetworkSpeedTest";

            string bufferKey = testConfig.BytesWithShortPostfix;

            // nameof(bufferKey) yields the parameter name "bufferKey", the same query key
            // RunSpeedTest sends.
            url = QueryHelpers.AddQueryString(url, nameof(bufferKey), bufferKey);

            // Started before the request, so the measured time includes connecting, the server's
            // response and the copy below.
            var speedStopWatch = Stopwatch.StartNew();

            try
            {

                using (var response = await HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    var downloadStream = await response.GetContentStreamAsync(Serializer).ConfigureAwait(false);

                    CopyToMemoryStream(downloadStream);

                    speedStopWatch.Stop();

                    var elapsed = speedStopWatch.Elapsed;

                    result = new PerformanceInfo();
                    result.MeasurementType = Evvovik.SystemHealth.Configuration.EnumMeasurementType.Network;
                    result.Description = testConfig.KeyString;
                    result.TimeNeeded = elapsed;
                    // The rating compares the elapsed time against the configured entry for the
                    // same KeyString that is used as the Description.
                    result.ResultState = GetRatingColor(elapsed, _config.NetworkSpeedTests[testConfig.KeyString]);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, is logged and turned into a null result
                // rather than a partial one.
                _logger.Error(ex);
                result = null;
            }


            return result;
        }
    

    }
}
