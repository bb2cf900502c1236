using System;
using System.Collections.Generic;
using System.Net.Http;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Tools.Extensions.ExecutionContextTransfer.AspNetCore;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Defines a base class for web API client configurations.
    /// </summary>
    public class ClientConfiguration : IClientConfiguration
    {
        /// <summary>
        /// These fields are static, so one client certificate and one set of pinned roots apply to
        /// every configuration in the process.
        /// </summary>
        private static ILogger _logger;
        private static System.Security.Cryptography.X509Certificates.X509Certificate2 _clientCertificate;
        private static IEnumerable<string> _pinnedCertificateNames;

        /// <inheritdoc />
        public HttpClient HttpClient { get; set; }

        /// <inheritdoc />
        public ISerializer Serializer { get; set; }

        /// <summary>
        /// Initializes the statically linked resources with respect to the provided configuration values.
        /// </summary>
        /// <param name="clientCertificateName">The friendly name or thumbprint of a certificate in the executing service's MY or ROOT store that should be used to enable TLS client authentication on the resulting <see cref="HttpClient"/> instance.</param>
        /// <param name="pinnedCertificateNames">The subject names of root certificates that are accepted as the root for server certificates when using the resulting <see cref="HttpClient"/>.</param>
        /// <exception cref="InvalidOperationException">The data service client configuration has already been initialized.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="clientCertificateName"/> is <see langword="null"/> or consists of whitespace only.</exception>
        /// <exception cref="CertificateNotFoundException">The requested entry was not found in the certificate store.<br/>-or-<br/>The certificate does not have a private key suitable for key exchange.<br/>-or-<br/>No certificate meeting the requirements for TLS client authentication could be found.</exception>
        /// <exception cref="WindowsSecurityApiException">The private key of an entry that was found could not be accessed.<br/>-or-<br/>An error occurred when trying to access the certificate store.</exception>
        public static void Initialize(string clientCertificateName, IEnumerable<string> pinnedCertificateNames)
        {
            // The certificate field doubles as the initialized flag; a second call throws rather
            // than replacing the certificate used by clients that already exist.
            if (_clientCertificate != null)
            {
                throw new InvalidOperationException("The data service client configuration has already been initialized.");
            }

            _logger = LoggerService.GetInstance().GetLogger(typeof(ClientConfiguration));
            _clientCertificate = OwsCertificateStore.GetInstance().GetCertificate(clientCertificateName);
            // Checking the private key now makes a missing or inaccessible key fail at startup
            // instead of on the first TLS handshake.
            _clientCertificate.AssertAccessiblePrivateKey();
            _pinnedCertificateNames = pinnedCertificateNames;
        }

        /// <summary>
        /// Invokes the provided configuration action on its dedicated <see cref="HttpClient"/> instance.
        /// </summary>
        /// <param name="httpClientConfiguration">An <see cref="Action{T}"/> that allows for configuration of the provided <see cref="HttpClient"/> instance.</param>
        /// <exception cref="InvalidOperationException">The data service client has to be configured before usage.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="httpClientConfiguration"/> is <see langword="null"/>.</exception>
        public void ConfigureHttpClient(Action<HttpClient> httpClientConfiguration)
        {
            // Without Initialize there is no certificate to attach, so creating a handler here
            // would yield clients that cannot authenticate.
            if (_clientCertificate == null)
            {
                throw new InvalidOperationException("The data service client has to be configured before usage.");
            }
            if (httpClientConfiguration == null)
            {
                throw new ArgumentNullException(nameof(httpClientConfiguration));
            }

            // The client is built only on the first call; later calls just run the configuration
            // action on the existing instance.
            if (HttpClient == null)
            {
                // The debug feature is read once when the handler is built, so toggling it later
                // has no effect on this client.
                bool skipCertificateValidation = OwsDebugFeatureManager.GetInstance().IsFeatureEnabled("DisableCertificateChecks");
                // Caches thumbprints of server certificates that already passed pinning, so
                // repeated connections skip the full chain check. Entries are never removed, and
                // the set is shared by every connection made through this handler.
                HashSet<string> knownServerCertificates = new HashSet<string>();
                HttpClientHandler clientHandler = new HttpClientHandler
                                                      {
                                                          SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13,
                                                          ServerCertificateCustomValidationCallback = (request, serverCertificate, chain, policyErrors) =>
                                                                                                      {
                                                                                                          if (skipCertificateValidation)
                                                                                                          {
                                                                                                              return true;
                                                                                                          }

                                                                                                          if (serverCertificate == null)
                                                                                                          {
                                                                                                              _logger.Error($"The data service server certificate validation failed.");
                                                                                                              return false;
                                                                                                          }

                                                                                                          // A thumbprint seen before is accepted without
                                                                                                          // checking the chain or policy errors again, while
                                                                                                          // the certificate is within its validity period.
                                                                                                          lock (knownServerCertificates)
                                                                                                          {
                                                                                                              if (knownServerCertificates.Contains(serverCertificate.Thumbprint) && DateTime.Now <= serverCertificate.NotAfter)
                                                                                                              {
                                                                                                                  return true;
                                                                                                              }
                                                                                                          }

                                                                                                          // The standard policy errors are not consulted;
                                                                                                          // acceptance rests on CertificateValidator and the
                                                                                                          // pinned root names alone.
                                                                                                          if (!CertificateValidator.IsCertificateValid(serverCertificate, _pinnedCertificateNames))
                                                                                                          {
                                                                                                              _logger.Error($"The data service server certificate validation failed.");
                                                                                                              return false;
                                                                                                          }

                                                                                                          lock (knownServerCertificates)
                                                                                                          {
                                                                                                              knownServerCertificates.Add(serverCertificate.Thumbprint);
                                                                                                          }

                                                                                                          return true;
                                                                                                      },
                                                          ClientCertificateOptions = ClientCertificateOption.Manual
                                                      };
                clientHandler.ClientCertificates.Add(_clientCertificate);
                // The context-header handler sits outermost, so every request gets the transfer
                // header before it reaches the TLS handler.
                HttpClient = new HttpClient(new ExecutionContextHeaderInjectionHandler(clientHandler));
            }

            httpClientConfiguration.Invoke(HttpClient);
        }

        private class ExecutionContextHeaderInjectionHandler : DelegatingHandler
        {
            public ExecutionContextHeaderInjectionHandler(HttpMessageHandler handler)
            {
                InnerHandler = handler;
            }

            protected override System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                // The header is added on each send, so the execution context current at send time
                // is the one forwarded.
                ExecutionContextTransferHeaderHelper.AddTransferHeader(request);

                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
