/*
 * Wraps the HTTP endpoints of a remote "SystemHealth" service in typed async calls. Each call
 * builds a path under ServiceName, sends a GET or POST, turns an error status into an exception,
 * deserializes the body with Serializer, and disposes the response in a finally block.
 * GetConfiguration builds a client configuration whose HttpClient gets a base address from
 * ConfigureHttpClient and whose serializer is JSON. The long-running speed and disk tests register
 * a callback on the caller's token that sends a separate cancel request, so cancelling stops both
 * the local wait and the server-side work. GetRatingColor runs locally and maps a measured
 * duration onto a green, yellow or red state.
 */
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Common.Registration.Extensions;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Extensions;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Configuration;
using Evvovik.SystemHealth.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.SystemHealth.ClientModule.RestClients
{
    /// <summary>
    /// Client to retrieve information from evvovik.SystemHealth
    /// </summary>
    public class SystemHealthClient : ClientBase
    {
        private readonly ILogger _logger;
        private readonly SystemHealthConfigurationSection _config;

        /// <summary>
        /// Creates a new <see cref="SystemHealthClient"/>
        /// </summary>
        public SystemHealthClient(IClientConfiguration configuration, ILoggerService loggerService) : base(configuration, loggerService)
        {
            // The logger is obtained for this concrete type rather than the base, so entries carry
            // SystemHealthClient as their source.
            _logger = loggerService.GetLogger(typeof(SystemHealthClient));
            // The configuration section is read once per client instance, at construction, through
            // a static accessor.
            _config = SystemHealthConfigurationSection.GetSystemHealthConfiguration();
        }

        /// <inheritdoc />
        public override string ServiceName => "SystemHealth";

        /// <summary>
        /// Configure the <see cref="VelnoLin.Tools.Extensions.WebApi.IClientConfiguration"/> needed for creating the communication ports.
        /// </summary>
        public static IClientConfiguration GetConfiguration()
        {
            // The static factory lets the configuration exist before any client instance does,
            // since ConfigureHttpClient is static as well.
            var config = new ClientConfiguration();
            // Only the callback is registered here; the base address is read when the
            // configuration applies it to an HttpClient, not at this point.
            config.ConfigureHttpClient(ConfigureHttpClient);
            config.Serializer = new JsonSerializer();

            return config;
        }

        /// <summary>
        /// Pings the server
        /// </summary>
        public async Task PingAsync(CancellationToken cancellationToken)
        {
            // Declared outside the try so the finally block can reach it; it stays null if
            // GetAsync throws, which is why disposal uses the null-conditional.
            HttpResponseMessage response = null;

            try
            {
                // The relative path is resolved against the HttpClient base address, and
                // ResponseContentRead makes the await complete only after the whole body is
                // buffered.
                response = await HttpClient.GetAsync($"{ServiceName}/PingAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                // The status check runs before anything else reads the body, so a failed call
                // surfaces as an exception rather than as a partly read response.
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Gets a <see cref="ServerSystemInformation"/> object, populated with server system information
        /// </summary>
        public async Task<ServerSystemInformation> GetServerSystemInformationAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                response = await HttpClient.GetAsync($"{ServiceName}/GetServerSystemInformationAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                // The body is read inside the try, before the finally disposes the response;
                // moving the read after disposal would fail because the content is released with
                // it.
                return await response.Content.ReadAsAsync<ServerSystemInformation>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Retrieves the CPU utilization.
        /// </summary>
        public async Task<double> GetCpuUtilizationAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                response = await HttpClient.GetAsync($"{ServiceName}/GetCpuUtilizationAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                // The body is parsed as a bare JSON number.
                return await response.Content.ReadAsAsync<double>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Gets the timestamp and the Status of the last Windows Update from the Server using a WUA connection
        /// </summary>
        public async Task<string> GetLastWinUpdateInfoAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                response = await HttpClient.GetAsync($"{ServiceName}/GetLastWinUpdateInfoAsync", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<string>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Runs a test to check compression and decompression performance of the media library
        /// </summary>
        public async Task<PerformanceInfo> RunCompressionTest(CancellationToken cancellationToken, CompressionMode compressionMode, MediaBaseDto mediaBaseDto, IVolumeService volumeService)
        {
            HttpResponseMessage response = null;

            try
            {
                // nameof yields the key "compressionMode", so renaming the parameter changes the
                // query key the server receives. Enum ToString sends the member name, not its
                // numeric value.
                var parameters = new Dictionary<string, string?>
                {
                    [nameof(compressionMode)] = compressionMode.ToString()
                };

                // AddQueryString encodes the values and appends them after a "?", giving
                // "SystemHealth/RunCompressionTest?compressionMode=<member name>".
                var url = QueryHelpers.AddQueryString($"{ServiceName}/RunCompressionTest", parameters);
                // The DTO travels as the JSON body through PostAsJsonAsync rather than through
                // Serializer, while the reply below is still read with Serializer.
                response = await HttpClient.PostAsJsonAsync(url, mediaBaseDto, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<PerformanceInfo>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Checks if the required buffers for testing Compression and Decompression are valid.
        /// </summary>
        public async Task<bool> PrepareHealthTestBuffers(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                response = await HttpClient.GetAsync($"{ServiceName}/PrepareHealthTestBuffers", HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<bool>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Tests the speed using NetSpeedTest
        /// </summary>
        public async Task<PerformanceInfo> RunNetworkSpeedTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                // The registration sends a cancel request when the token fires. It uses
                // CancellationToken.None because the caller's token is already cancelled at that
                // point and would abort the cancel request at once. The lambda becomes an async
                // void Action, so any exception it let escape could not be observed by this
                // method, hence the catch-all. The using disposes the registration when the method
                // returns, so cancelling after the test has finished sends no cancel request. If
                // the token is already cancelled when Register is called, the callback runs
                // immediately.
                using var cancellationRegistration = cancellationToken.Register(async () =>
                {
                    HttpResponseMessage cancellationResponse = null; ;

                    try
                    {
                        cancellationResponse = await HttpClient.GetAsync($"{ServiceName}/CancelNetworkSpeedTest", HttpCompletionOption.ResponseContentRead, CancellationToken.None).ConfigureAwait(false);
                        await cancellationResponse.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // The cancel request is best effort; its failure must not leave the callback.
                    }
                    finally
                    {
                        cancellationResponse?.Dispose();
                    }
                });

                // The same token is passed here, so cancelling also ends the local wait with an
                // exception while the callback asks the server to stop.
                response = await HttpClient.PostAsJsonAsync($"{ServiceName}/RunNetworkSpeedTest", testConfig, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<PerformanceInfo>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Tests the Network speed using NetSpeedTest and the disc speed by writing and reading a file.
        /// </summary>
        public async Task<PerformanceInfo> RunNetworkAndDiskSpeedTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                // The combined network and disk test uses the same CancelNetworkSpeedTest endpoint
                // as the network-only test, so one cancel route serves both.
                using var cancellationRegistration = cancellationToken.Register(async () =>
                {
                    HttpResponseMessage cancellationResponse = null; ;

                    try
                    {
                        // As in the network test, this request is a GET with no body, so the
                        // server cannot tell which test it was asked to stop.
                        cancellationResponse = await HttpClient.GetAsync($"{ServiceName}/CancelNetworkSpeedTest", HttpCompletionOption.ResponseContentRead, CancellationToken.None).ConfigureAwait(false);
                        await cancellationResponse.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // The cancel request is best effort; its failure must not leave the callback.
                    }
                    finally
                    {
                        cancellationResponse?.Dispose();
                    }
                });

                response = await HttpClient.PostAsJsonAsync($"{ServiceName}/RunNetworkAndDiskSpeedTest", testConfig, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<PerformanceInfo>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Runs a opertion to check the disk health
        /// </summary>
        public async Task<PerformanceInfo> RunDiskReadSpeedTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                using var cancellationRegistration = cancellationToken.Register(async () =>
                {
                    HttpResponseMessage cancellationResponse = null; ;

                    try
                    {
                        // The disk tests cancel through a POST that carries the same testConfig
                        // the test was started with, captured by the closure.
                        cancellationResponse = await HttpClient.PostAsJsonAsync($"{ServiceName}/CancelDiskTest", testConfig, CancellationToken.None).ConfigureAwait(false);
                        await cancellationResponse.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // The cancel request is best effort; its failure must not leave the callback.
                    }
                    finally
                    {
                        cancellationResponse?.Dispose();
                    }
                });

                response = await HttpClient.PostAsJsonAsync($"{ServiceName}/RunDiskReadSpeedTest", testConfig, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<PerformanceInfo>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Runs a opertion to check the disk write speed
        /// </summary>
        public async Task<PerformanceInfo> RunDiskWriteSpeedTest(TestConfiguration testConfig, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                using var cancellationRegistration = cancellationToken.Register(async () =>
                {
                    HttpResponseMessage cancellationResponse = null; ;

                    try
                    {
                        // Shares the CancelDiskTest endpoint with the read test; only the
                        // configuration in the body differs between the two.
                        cancellationResponse = await HttpClient.PostAsJsonAsync($"{ServiceName}/CancelDiskTest", testConfig, CancellationToken.None).ConfigureAwait(false);
                        await cancellationResponse.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        // The cancel request is best effort; its failure must not leave the callback.
                    }
                    finally
                    {
                        cancellationResponse?.Dispose();
                    }
                });

                response = await HttpClient.PostAsJsonAsync($"{ServiceName}/RunDiskWriteSpeedTest", testConfig, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                return await response.Content.ReadAsAsync<PerformanceInfo>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Compares the <see cref="TimeSpan"/> with the given green and yellow thresholds
        /// </summary>
        public EnumSystemHealthState GetRatingColor(TimeSpan timeNeeded, SpeedTestConfiguration config)
        {
            // Thresholds are compared as milliseconds, and strictly. With GreenThreshold 100 and
            // YellowThreshold 500, 80 ms gives Green, exactly 100 ms gives Yellow, 499.9 ms gives
            // Yellow, and 500 ms gives Red. If YellowThreshold is not above GreenThreshold, Yellow
            // is never returned.
            if (timeNeeded.TotalMilliseconds < config.GreenThreshold)
            {
                return EnumSystemHealthState.Green;
            }

            if (timeNeeded.TotalMilliseconds < config.YellowThreshold)
            {
                return EnumSystemHealthState.Yellow;
            }

            return EnumSystemHealthState.Red;
        }

        /// <summary>
        /// Method which measures performance of DB connection by opening a connection and executing a statement
        /// </summary>
        public async Task<List<PerformanceInfo>> MeasureDBPerformanceAsync(List<EnumMeasurementType> measurementTypes, bool executeTests, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;
            // The URL is built before the try because nothing here needs disposing; only the
            // response does.
            var listOfMeasurementsAsString = string.Empty;
            // Each type name is appended with a trailing comma, so two entries A and B give "A,B,"
            // and an empty list gives an empty value. The server side has to tolerate that final
            // empty segment.
            measurementTypes.ForEach(mm => listOfMeasurementsAsString += $"{mm.ToString()},");
            // bool.ToString sends "True" or "False", capitalized.
            var parameters = new Dictionary<string, string?>
            {
                ["executeTests"] = executeTests.ToString(),
                ["measurementTypes"] = listOfMeasurementsAsString
            };

            var url = QueryHelpers.AddQueryString($"{ServiceName}/MeasureDBPerformanceAsync", parameters);

            try
            {
                // Both arguments reach the server in the query string of a GET; unlike the test
                // runners, no JSON body is sent.
                response = await HttpClient.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);

                // The reply is a list with one PerformanceInfo per measurement, deserialized as a
                // whole.
                return await response.Content.ReadAsAsync<List<PerformanceInfo>>(Serializer);
            }
            finally
            {
                response?.Dispose();
            }
        }

        private static void ConfigureHttpClient(HttpClient httpClient)
        {
            // The base URL is fetched through a fully qualified static call each time the callback
            // runs, and new Uri throws if it is not an absolute URI. With standard relative
            // resolution, a base without a trailing slash has its last segment replaced by paths
            // such as "SystemHealth/PingAsync".
            httpClient.BaseAddress = new Uri(VelnoLin.Common.Registration.Extensions.DataServicesContainerExtensions.GetBaseUrl());
        }

        private static void CopyToMemoryStream(Stream inputStream)
        {
            // The memory stream is disposed at the end of the method, so the copied bytes are
            // discarded. The net effect is that the input is read to its end and then closed.
            using var ms = new MemoryStream();
            inputStream.CopyTo(ms);
            inputStream.Close();
        }

        private static async Task CopyToMemoryStreamAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            using var ms = new MemoryStream();
            // 81920 bytes is the buffer size Stream.CopyToAsync uses by default. If the token
            // cancels the copy, the exception skips the Close below, so the input stays open for
            // the caller.
            await inputStream.CopyToAsync(ms, 81920, cancellationToken).ConfigureAwait(false);
            inputStream.Close();
        }
    }
}
