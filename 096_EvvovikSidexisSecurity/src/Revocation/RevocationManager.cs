/*
 * Checks certificate thumbprints and identity key serials against a revocation list loaded from
 * global configuration. The constructor starts the load without awaiting it, and every check
 * blocks on that same task before reading the shared configuration field. If no global revocation
 * configuration exists, the field stays null and every check returns false. If loading returns
 * null, the load fails and the checks that wait on it fail too.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Security.Common;

namespace Evvovik.Sidexis.Security.Revocation
{
    /// <inheritdoc />
    public class RevocationManager : IRevocationManager
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Started once in the constructor and shared by all checks, so the configuration is loaded
        /// only once.
        /// </summary>
        private readonly Task _initializationTask;
        private RevocationConfiguration _revocationConfiguration;

        /// <inheritdoc />
        public RevocationManager(IOwsCategorizedConfiguration owsConfiguration, ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _initializationTask = LoadConfigurationAsync(owsConfiguration);
        }

        /// <inheritdoc />
        public bool IsCertificateRevoked(params string[] thumbprints)
        {
            if (thumbprints.Length == 0)
                throw new ArgumentException("Missing certificate thumbprint.");
            
            // Awaiting inside Task.Run means the blocking wait does not depend on the caller's
            // synchronization context.
            Task.Run(async () => await _initializationTask).WaitAndUnwrapException();

            // Returns true if any of the given thumbprints is among the revoked certificates.
            return _revocationConfiguration?.RevokedCertificates.Overlaps(thumbprints) ?? false;
        }

        /// <inheritdoc />
        public bool IsIdentityKeyRevoked(string serial, string issuerThumbprint)
        {
            if(string.IsNullOrEmpty(serial))
                throw new ArgumentException("Missing identity key serial.");

            if (string.IsNullOrEmpty(issuerThumbprint))
                throw new ArgumentException("Missing identity key issuer.");

            Task.Run(async () => await _initializationTask).WaitAndUnwrapException();

            if (_revocationConfiguration?.RevokedIdentityKeys.Contains(serial) ?? false)
                return true;

            // An identity key whose own serial is not revoked still counts as revoked when its
            // issuer certificate is.
            return _revocationConfiguration?.RevokedCertificates.Contains(issuerThumbprint) ?? false;
        }

        private async Task LoadConfigurationAsync(IOwsCategorizedConfiguration owsConfiguration, CancellationToken cancellationToken = default)
        {
            if (!await owsConfiguration.ExistsGlobalConfigurationForAsync<RevocationConfiguration>(cancellationToken).ConfigureAwait(false))
                return;
            
            _revocationConfiguration = await owsConfiguration.LoadGlobalConfigurationForAsync<RevocationConfiguration>(cancellationToken).ConfigureAwait(false);

            // A null result after the existence check faults the shared load task, so later checks
            // fail instead of returning false.
            if (_revocationConfiguration is null)
            {
                const string message = "Could not load RevocationConfiguration.";
                _logger.Error(message);
                throw new FileLoadException(message);
            }
        }
    }
}
