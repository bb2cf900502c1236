/*
 * Runs disk write and read speed tests and database performance measurements on a remote health
 * service over HTTP GET, and returns the results as PerformanceInfo. The disk tests send a
 * bufferKey query parameter, read the reply as a long tick count and rate the resulting TimeSpan
 * against a threshold chosen by the test's KeyString. The database methods add each requested
 * measurement type to the query string as a flag and return the service's list as received. Every
 * method relies on ServiceName, HttpClient, Serializer and _config, which come from other parts of
 * the class.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.SystemHealth.Common;
using VelnoLin.Tools.Extensions.WebApi;
using Microsoft.AspNetCore.WebUtilities;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    public partial class SystemHealthClient : ClientBase
    {
        /// <summary>
        /// Test Disk Writing
        /// </summary>
        /// <param name="testConfig"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<PerformanceInfo> DiskWriteTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            // The service gets the buffer size as its short-postfix text, while KeyString picks
            // the description and the threshold; both come from the same TestConfiguration.
            var url = $"{this.ServiceName}/RunDiskWriteSpeedTest"
                .AddQueryString("bufferKey", testConfig.BytesWithShortPostfix);

            using var httpResult = await this.HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // The body holds ticks: 10,000,000 ticks are one second, so a reply of 25,000,000
            // becomes a TimeSpan of 2.5 seconds.
            var timeSpanSize = await httpResult.GetContentResultAsync<long>(this.Serializer).ConfigureAwait(false);

            var timeSpan = new TimeSpan(timeSpanSize);

            return new PerformanceInfo()
            {
                MeasurementType = EnumMeasurementType.DiskWrite,
                Description = testConfig.KeyString,
                TimeNeeded = timeSpan,
                ResultState = this.GetRatingColor(timeSpan, this._config.DiskWriteSpeedTests[testConfig.KeyString])
            };
        }

        /// <summary>
        /// Test Disk Reading
        /// </summary>
        /// <param name="testConfig"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<PerformanceInfo> DiskReadTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            var url = $"{this.ServiceName}/RunDiskReadSpeedTest"
                .AddQueryString("bufferKey", testConfig.BytesWithShortPostfix);

            // Same steps as DiskWriteTest, but with the read endpoint, the DiskRead type and the
            // read-test threshold table.
            using var httpResult = await this.HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken);

            var timeSpanSize = await httpResult.GetContentResultAsync<long>(this.Serializer);

            var timeSpan = new TimeSpan(timeSpanSize);

            return new PerformanceInfo()
            {
                MeasurementType = EnumMeasurementType.DiskRead,
                Description = testConfig.KeyString,
                TimeNeeded = timeSpan,
                ResultState = this.GetRatingColor(timeSpan, this._config.DiskReadSpeedTests[testConfig.KeyString])
            };
        }

        public async Task<List<PerformanceInfo>> MeasureDBPerformance(List<EnumMeasurementType> measurementTypes, bool executeTests, CancellationToken cancellationToken)
        {
            string url = $"{this.ServiceName}/MeasureDBPerformanceAsync";

            // Each type becomes a query key whose value is "true", so DiskWrite adds
            // DiskWrite=true; an empty list sends no type flags.
            foreach (var type in measurementTypes)
            {
                url = url.AddQueryString(type.ToString(), "true");
            }
            // executeTests is only sent when true; when false the parameter is left out rather
            // than sent as false.
            if (executeTests)
            {
                url = url.AddQueryString("executeTests", "true");
            }
            using var httpResult = await this.HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // No rating is applied here; the service's list is returned unchanged.
            return await httpResult.GetContentResultAsync<List<PerformanceInfo>>(this.Serializer).ConfigureAwait(false);
        }
        /// <summary>
        /// Single-type form of the method above: it sends exactly one type flag.
        /// </summary>
        public async Task<List<PerformanceInfo>> MeasureDBPerformance(EnumMeasurementType measurementTypes, bool executeTests, CancellationToken cancellationToken)
        {
            string url = $"{this.ServiceName}/MeasureDBPerformanceAsync";

           
                url = url.AddQueryString(measurementTypes.ToString(), "true");
           
            if (executeTests)
            {
                url = url.AddQueryString("executeTests", "true");
            }
            using var httpResult = await this.HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken);

            return await httpResult.GetContentResultAsync<List<PerformanceInfo>>(this.Serializer);
        }
    }
}
