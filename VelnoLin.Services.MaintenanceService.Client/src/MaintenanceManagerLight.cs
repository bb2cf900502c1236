using System;
using System.Configuration;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Configuration;

namespace VelnoLin.Services.MaintenanceService.Client
{
    /// <summary>
    /// Asks the server's maintenance service for the server's version. "Light": it needs no container, certificates or
    /// notification services, so a client can call it at start-up, before anything else is set up.
    /// </summary>
    public interface IMaintenanceManagerLight
    {
        /// <summary>
        /// The server's version (e.g. "4.3.1.0"). While the server cannot be reached, asks again, at most every
        /// <paramref name="minimumRetryCycleTime"/>, until <paramref name="maximumWaitPeriod"/> has passed; then null.
        /// </summary>
        string GetServerVersionWithRetryTimeout(TimeSpan minimumRetryCycleTime, TimeSpan maximumWaitPeriod);
    }

    /// <summary>
    /// Creates the <see cref="IMaintenanceManagerLight"/> for the server the station is configured for.
    /// </summary>
    public static class MaintenanceManagerLightFactory
    {
        /// <summary>
        /// A maintenance manager for the server of the "serviceConsumer" section (host and data services port, which
        /// is a TLS port: the "DataServices" group of ServiceConfiguration.config is https on it, as the data clients use it).
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">The application has no "serviceConsumer" section.</exception>
        public static IMaintenanceManagerLight CreateMaintenanceManagerLight()
        {
            var configuration = ServiceConsumerConfiguration.GetInstance()
                ?? throw new ConfigurationErrorsException($"The configuration section '{ServiceConsumerConfiguration.SectionName}' is missing.");
            return new MaintenanceManagerLight(new UriBuilder(Uri.UriSchemeHttps, configuration.Server, configuration.DataServicesPort).Uri);
        }
    }

    /// <summary>
    /// Gets the server's version from the maintenance service (GET MaintenanceService/GetServerVersion,
    /// answered with the version as a JSON string).
    /// </summary>
    public class MaintenanceManagerLight : IMaintenanceManagerLight
    {
        public const string ServiceName = "MaintenanceService";

        private static readonly TimeSpan MinimumRequestTimeout = TimeSpan.FromSeconds(1);

        private readonly Uri _baseAddress;
        private readonly ILogger _logger;

        public MaintenanceManagerLight(Uri baseAddress)
        {
            _baseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
            _logger = LoggerService.GetInstance().GetLogger(GetType());
        }

        /// <inheritdoc />
        public string GetServerVersionWithRetryTimeout(TimeSpan minimumRetryCycleTime, TimeSpan maximumWaitPeriod)
        {
            var elapsed = Stopwatch.StartNew();
            for (var attempt = 1; ; attempt++)
            {
                var attemptStart = elapsed.Elapsed;
                var remaining = maximumWaitPeriod - attemptStart;
                try
                {
                    var timeout = remaining > minimumRetryCycleTime ? remaining : minimumRetryCycleTime;
                    var version = RequestServerVersion(timeout > MinimumRequestTimeout ? timeout : MinimumRequestTimeout);
                    if (!string.IsNullOrWhiteSpace(version))
                    {
                        return version.Trim();
                    }

                    _logger.Warn($"Attempt {attempt}: the server at '{_baseAddress}' sent no version.");
                }
                catch (Exception exception) when (exception is HttpRequestException || exception is OperationCanceledException || exception is JsonException)
                {
                    _logger.Warn($"Attempt {attempt}: the version of the server at '{_baseAddress}' could not be read: {exception.Message}");
                }

                remaining = maximumWaitPeriod - elapsed.Elapsed;
                if (remaining <= TimeSpan.Zero)
                {
                    _logger.Error($"The version of the server at '{_baseAddress}' could not be read within {maximumWaitPeriod}.");
                    return null;
                }

                // The next attempt starts a retry cycle after this one started, but not after the wait period.
                var wait = minimumRetryCycleTime - (elapsed.Elapsed - attemptStart);
                if (wait > remaining)
                {
                    wait = remaining;
                }

                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// One request for the server's version, given up after <paramref name="timeout"/>.
        /// </summary>
        protected virtual string RequestServerVersion(TimeSpan timeout)
        {
            using (var httpClient = new HttpClient { BaseAddress = _baseAddress, Timeout = timeout })
            using (var response = httpClient.GetAsync($"{ServiceName}/GetServerVersion").GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return JsonConvert.DeserializeObject<string>(body);
            }
        }
    }
}
