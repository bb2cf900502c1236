/*
 * Opens HTTPS connections to network devices, accepting a server only when its certificate
 * thumbprint equals the one given to the constructor, and sends a client certificate when one is
 * available. Configure must run once before any instance is created: it fills the static fields
 * that every instance shares, namely the logger, revocation manager, client certificate, exported
 * issuer certificate and the debug switch that turns checks off. The constructor rejects revoked
 * or empty thumbprints. AuthenticateAsync and GetAsync build requests and hand them to SendAsync,
 * which makes a fresh HttpClient per call, wires in the pinning callback and deserializes the JSON
 * body into the requested type.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Security;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Infrastructure.Core;
using Evvovik.Sidexis.Business.Common.Contracts.Security;

namespace Evvovik.Sidexis.Security.NetworkDevices
{
    /// <summary>
    ///     A http client interface to establish secure communication channels to network devices. Certificate
    ///     pinning is applied to the HTTP connection.
    /// </summary>
    public class HighlySecuredNetworkDeviceHttpClient
    {
        /// <summary>
        ///     Configures the certificates in the <see cref="HighlySecuredNetworkDeviceHttpClient" />.
        /// </summary>
        public static void Configure(IEnvironmentInformationService environmentInformationService, IRevocationManager revocationManager, string clientCertificateName)
        {
            // These fields are only set here, so any non-null value means Configure already ran; a
            // second call throws instead of replacing the shared state.
            if (_clientCertificateName != null || _clientUid != null || _serverUid != null)
                throw new InvalidOperationException("The network device HTTP client has already been configured.");

            // The logger is assigned before InitializeClientCertificate because that method logs
            // its warnings through it.
            _logger = LoggerService.GetInstance().GetLogger(typeof(HighlySecuredNetworkDeviceHttpClient));
            _revocationManager = revocationManager;
            _clientCertificateName = clientCertificateName;
            InitializeClientCertificate(clientCertificateName);
            InitializeIntermediateCertificatesData();
            _clientUid = SystemEnvironment.GetMachineUid();
            _serverUid = environmentInformationService.GetServerUid();
            // The flag is read once and then governs both the constructor's revocation check and
            // OnServerCertificateValidation for every instance.
            _skipCertificateValidation = OwsDebugFeatureManager.GetInstance().IsFeatureEnabled("DisableCertificateChecks");
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="HighlySecuredNetworkDeviceHttpClient" />.
        /// </summary>
        /// <param name="expectedServerThumbprint">The expected thumbprint of the network device server.</param>
        /// <exception cref="AuthenticationException">Indicates, that the server certificate has been revoked.</exception>
        /// <exception cref="InvalidOperationException">Indicates, that the client has not been properly configured.</exception>
        public HighlySecuredNetworkDeviceHttpClient(string expectedServerThumbprint)
        {
            // _clientCertificate is not part of this check because it is allowed to stay null when
            // no usable certificate was found.
            if (_clientUid == null || _serverUid == null ||  _intermediateCertificatesData == null || _clientCertificateName == null) throw new InvalidOperationException("The network device HTTP client has to be configured before usage.");
            if (!_skipCertificateValidation)
            {
                if (string.IsNullOrWhiteSpace(expectedServerThumbprint)) throw new AuthenticationException("A valid server thumbprint is required for secure HTTP requests.");

                bool revoked;
                try
                {
                    // The revocation manager takes a collection, so the single thumbprint is
                    // wrapped in a one-element array.
                    revoked = _revocationManager.IsCertificateRevoked(new[] { expectedServerThumbprint });
                }
                catch (Exception e)
                {
                    // Any failure of the lookup counts as an authentication failure; only the
                    // original message is kept, not the exception itself.
                    throw new AuthenticationException("Failed to check the certificate revocation for certificate with thumbprint " + expectedServerThumbprint + ". Reason: " + e.Message);
                }

                if (revoked)
                    throw new AuthenticationException("The server certificate has been revoked.");
            }

            // When checks are skipped the thumbprint is stored unvalidated and may be null or
            // blank.
            _expectedServerThumbprint = expectedServerThumbprint;
        }

        /// <summary>
        ///     Authenticates the given client certificate with the connected Server via HTTPS.
        /// </summary>
        /// <returns>The generated token container, or <code>null</code> if no access token has been returned.</returns>
        public async Task<SecurityTokenContainer> AuthenticateAsync(Uri authenticationUri, DeviceAuthenticationReason authenticationReason)
        {
            SecurityTokenContainer result;

            // The stopwatch starts before the request is sent, so the token's lifetime is measured
            // from a point no later than the server issued it.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var request = new HttpRequestMessage(HttpMethod.Post, authenticationUri);

            var authenticationRequest = new HighlySecuredNetworkDeviceAuthenticationRequest();
            authenticationRequest.IntermediateCertificates = _intermediateCertificatesData;
            authenticationRequest.Reason = authenticationReason;

            // StringEnumConverter writes Reason as its enum name rather than its number.
            request.Content = new StringContent(JsonConvert.SerializeObject(authenticationRequest, Formatting.None, new StringEnumConverter()), Encoding.UTF8, "application/json");

            var authenticationResponse = await this.SendAsync<HighlySecuredNetworkDeviceAuthenticationResponse>(request).ConfigureAwait(false);

            // A body that deserializes to null, such as an empty one, yields null just like a
            // response without a token.
            if (authenticationResponse == null || authenticationResponse.AccessToken == null)
                result = null;
            else
                result = new SecurityTokenContainer(authenticationResponse.AccessToken, authenticationResponse.Expires * 60 * 1000, stopwatch);

            return result;
        }

        /// <summary>
        ///     Gets the data via an GET request from the provided Uri.
        /// </summary>
        /// <typeparam name="T">The type to deserialize from the response body.</typeparam>
        /// <param name="requestUri">The Uri to get the data from.</param>
        public async Task<T> GetAsync<T>(Uri requestUri)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            return await this.SendAsync<T>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// A new handler is built on every call because the validation callback is bound to this
        /// instance and its expected thumbprint. The response status is not inspected; whatever
        /// body is returned is deserialized as T.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            HttpClientHandler handler = null;
            HttpClient httpClient = null;
            T result;

            try
            {
                handler = new HttpClientHandler();
                if (_clientCertificate != null)
                    handler.ClientCertificates.Add(_clientCertificate);
                handler.ServerCertificateCustomValidationCallback = OnServerCertificateValidation;
                httpClient = new HttpClient(handler);

                var response = await httpClient.SendAsync(request).ConfigureAwait(false);
                var serializedBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                result = JsonConvert.DeserializeObject<T>(serializedBody);
            }
            finally
            {
                if (httpClient != null)
                {
                    // HttpClient created with a handler disposes that handler as well, so
                    // disposing the client releases both.
                    httpClient.Dispose();
                    httpClient = null;
                }

                handler = null;
            }

            return result;

        }

        /// <summary>
        /// If the certificate is missing or its private key cannot be used, the field is left null
        /// and a warning is logged; requests then go out without a client certificate.
        /// </summary>
        private static void InitializeClientCertificate(string clientCertificateName)
        {
            _clientCertificate = OwsCertificateStore.GetInstance().TryGetCertificate(clientCertificateName);
            if (_clientCertificate == null)
            {
                _logger.Warn("No client certificate configured for the network device HTTP client. Reason: No certificate '" + clientCertificateName + "' found.");
                return;
            }

            try
            {
                _clientCertificate.AssertAccessiblePrivateKey();
            }
            catch (Exception ex)
            {
                // The rejected certificate is disposed before the field is cleared, so no instance
                // can attach it.
                _clientCertificate.Dispose();
                _clientCertificate = null;
                _logger.Warn("No client certificate configured for the network device HTTP client. Reason: " + ex.Message);
            }
        }

        private static void InitializeIntermediateCertificatesData()
        {
            // The issuer certificate is exported as raw DER bytes (X509ContentType.Cert) and later
            // sent in every authentication request body.
            _intermediateCertificatesData =
                        new X509Certificate2Collection(
                            OwsCertificateStore.GetInstance().GetCertificate("Sidexis[Issuer]")).Export(X509ContentType.Cert);
        }

        private bool OnServerCertificateValidation(HttpRequestMessage request, X509Certificate2 serverCertificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            // Only the thumbprint decides; the chain and policyErrors are ignored, so a
            // certificate with chain errors is still accepted when its thumbprint matches. The
            // comparison ignores case, so "AB12" matches "ab12".
            bool result =
                _skipCertificateValidation ||
                (serverCertificate != null && serverCertificate.Thumbprint?.Equals(_expectedServerThumbprint, StringComparison.InvariantCultureIgnoreCase) == true);

            if (!result)
            {
                _logger.Debug("The server certificate validation failed.");
            }

            return result;

        }

        /// <summary>
        /// Recursively joins each inner exception's message, giving for example "outer\n --&gt;
        /// inner" for a two-level chain.
        /// </summary>
        private string GetFullErrorMessage(Exception exception)
        {
            if (exception.InnerException != null)
            {
                return exception.Message + "\n --> " + this.GetFullErrorMessage(exception.InnerException);
            }
            else
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// All static fields are filled by Configure and shared by every instance; only
        /// _expectedServerThumbprint is set per instance.
        /// </summary>
        private static ILogger _logger;
        private static IRevocationManager _revocationManager;
        private readonly string _expectedServerThumbprint;
        private static string _clientCertificateName;
        private static X509Certificate2 _clientCertificate;
        private static byte[] _intermediateCertificatesData;
        private static string _clientUid;
        private static string _serverUid;
        private static bool _skipCertificateValidation;
    }
}
