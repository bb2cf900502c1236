using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Security;
using Evvovik.Sidexis.Security.Authentication;
using Evvovik.Sidexis.Security.NetworkDevices;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Fundamentals.Security.Common.Authentication;
using VelnoLin.Fundamentals.Security.Common.Claims;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Fundamentals.Security.Common.IdentityKey;
using Xunit;

namespace Services.Tests
{
    public class SidexisAuthenticationTests
    {
        [Fact]
        public void RoleClaimsAreResolvedToThePermissionsOfTheEmbeddedMapping()
        {
            var manager = new SidexisServerSideAuthenticationManager(new FakeCertificateStore(null), new FakeDebugFeatureManager(), new FakeRevocationManager());
            var claims = new[]
            {
                new Claim(WellKnownClaimTypes.Subject, "client-1"),
                new Claim(WellKnownClaimTypes.Role, "appservices"),
                new Claim(WellKnownClaimTypes.Role, "no-such-role")
            };

            var identity = manager.CreateClientIdentity(claims, "IdentityKey");
            var principal = manager.CreatePrincipal(identity);

            Assert.True(principal.HasPermission(Permissions.AppServices.MINIMAL));
            Assert.True(principal.HasPermission(Permissions.AppServices.MEDIA_READ));
            Assert.False(principal.HasPermission("app.no.such.permission"));
            Assert.DoesNotContain(identity.Claims, claim => claim.Type == WellKnownClaimTypes.Role);
        }

        [Fact]
        public void ARevokedIdentityKeyIsRejectedAsServerError()
        {
            var file = IdentityKeyTests.CreateCertificateFile("test-sidexis-root.pfx", "Test Root");
            using (var root = new X509Certificate2(file, "test", X509KeyStorageFlags.Exportable))
            {
                var key = new IdentityKey { Serial = "K-7", Version = 2, IdentityType = IdentityKeyType.Production, BoundCertificate = "*" };
                var revocation = new FakeRevocationManager { RevokedIdentityKey = "K-7" };
                var manager = new SidexisServerSideAuthenticationManager(new FakeCertificateStore(root), new FakeDebugFeatureManager(), revocation);
                var request = new OwsClientAuthenticationRequest
                {
                    IdentityKey = IdentityKeyEncoder.Encode(key, root),
                    UniqueInstanceIdentifier = "instance-1",
                    ClientCertificate = root,
                    ClientCertificateValidationChain = new X509Certificate2Collection(root)
                };

                var exception = Assert.Throws<OwsAuthenticationException>(() => manager.AuthenticateClientAsync(request).GetAwaiter().GetResult());

                Assert.Equal(AuthenticationFailureReason.ServerError, exception.Reason);
                Assert.Equal(new[] { root.Thumbprint, root.Thumbprint }, revocation.CheckedThumbprints);
                Assert.Equal(Tuple.Create("K-7", root.Thumbprint), revocation.CheckedIdentityKey);
            }
        }

        [Fact]
        public async Task ANetworkDeviceTokenStaysValidForTheMinutesTheDeviceGrants()
        {
            var portProbe = new TcpListener(IPAddress.Loopback, 0);
            portProbe.Start();
            var prefix = $"http://127.0.0.1:{((IPEndPoint)portProbe.LocalEndpoint).Port}/device/";
            portProbe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Configure is process-wide and needs the machine's certificates, so the client runs unconfigured over plain HTTP.
                var client = (HighlySecuredNetworkDeviceHttpClient)FormatterServices.GetUninitializedObject(typeof(HighlySecuredNetworkDeviceHttpClient));
                var authentication = client.AuthenticateAsync(new Uri(prefix + "auth"), DeviceAuthenticationReason.Unknown);

                var context = await listener.GetContextAsync();
                var body = Encoding.UTF8.GetBytes("{\"AccessToken\":\"token-1\",\"Expires\":1}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();

                // One minute outlasts the 30 seconds the container keeps in reserve.
                Assert.True((await authentication).IsAccessTokenValid);
            }
        }

        /// <summary>Test double: hands out one certificate under every name.</summary>
        private sealed class FakeCertificateStore : IOwsCertificateStore
        {
            private readonly X509Certificate2 _certificate;

            public FakeCertificateStore(X509Certificate2 certificate)
            {
                _certificate = certificate;
            }

            public X509Certificate2 GetCertificate(string name) => _certificate;
            public X509Certificate2 GetCertificate(string name, CertificateChainType chainType) => _certificate;
            public X509Certificate2 TryGetCertificate(string name) => _certificate;
            public X509Certificate2[] GetAllStoreCertificates(string name) => new[] { _certificate };
            public X509Certificate2[] GetCertificates(IEnumerable<string> names) => names.Select(name => _certificate).ToArray();
        }

        /// <summary>Test double: no debug feature is on.</summary>
        private sealed class FakeDebugFeatureManager : IOwsDebugFeatureManager
        {
            public void Initialize(string debugCertificateName, IEnumerable<string> pinnedCertificateNames) { }
            public string GetDebugFeaturesInformation() => string.Empty;
            public bool IsDebugEnabled() => false;
            public bool IsFeatureEnabled(string featureName) => false;
        }

        /// <summary>Test double: a revocation list with at most one revoked identity key; records what it was asked.</summary>
        private sealed class FakeRevocationManager : IRevocationManager
        {
            public string RevokedIdentityKey { get; set; }
            public string[] CheckedThumbprints { get; private set; }
            public Tuple<string, string> CheckedIdentityKey { get; private set; }

            public bool IsCertificateRevoked(params string[] thumbprints)
            {
                CheckedThumbprints = thumbprints;
                return false;
            }

            public bool IsIdentityKeyRevoked(string serial, string issuerThumbprint)
            {
                CheckedIdentityKey = Tuple.Create(serial, issuerThumbprint);
                return serial == RevokedIdentityKey;
            }
        }
    }
}
