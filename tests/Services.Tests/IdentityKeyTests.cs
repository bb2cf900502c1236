using System;
using System.Diagnostics;
using System.IO;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Security.Common.IdentityKey;
using Xunit;

namespace Services.Tests
{
    public class IdentityKeyTests
    {
        /// <summary>
        /// Makes a self-signed CA certificate with its key as a PKCS#12 file in the test folder
        /// (App.config names these files for the certificate store).
        /// </summary>
        internal static string CreateCertificateFile(string fileName, string commonName)
        {
            // Needs openssl on the PATH. The .key, .crt and PKCS#12 files are written next to the
            // test binaries, and the PKCS#12 password is "test".
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var keyFile = Path.Combine(directory, fileName + ".key");
            var certificateFile = Path.Combine(directory, fileName + ".crt");
            var pfxFile = Path.Combine(directory, fileName);

            // Valid for 2 days, with the CA flag marked critical.
            Run($"req -x509 -newkey rsa:2048 -nodes -keyout \"{keyFile}\" -out \"{certificateFile}\" -days 2 -subj \"/CN={commonName}\" -addext basicConstraints=critical,CA:TRUE");
            // The PBE-SHA1-3DES and SHA1 MAC options replace newer OpenSSL defaults with the older
            // PKCS#12 encryption scheme.
            Run($"pkcs12 -export -inkey \"{keyFile}\" -in \"{certificateFile}\" -out \"{pfxFile}\" -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            return pfxFile;
        }

        private static void Run(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is read to the end before waiting. A child that fills the pipe
                // could otherwise block and never exit. The text becomes the assertion message on
                // failure.
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
        }

        [Fact]
        public void SignedIdentityKeyDecodesOnlyUnderItsPinnedCertificate()
        {
            CreateCertificateFile("test-issuer.pfx", "Test Issuer");
            CreateCertificateFile("test-other.pfx", "Other Root");

            using (var issuer = OwsCertificateStore.GetInstance().GetCertificate("Test[Issuer]"))
            using (var other = OwsCertificateStore.GetInstance().GetCertificate("Test[Other]"))
            {
                Assert.True(issuer.HasPrivateKey);
                var key = new IdentityKey { Serial = "S-1", Version = 2, IdentityType = IdentityKeyType.Development, BoundCertificate = "*" };

                var encoded = IdentityKeyEncoder.Encode(key, issuer);

                // Decode returns the key together with the thumbprint of the pinned certificate
                // that verified it.
                var (decoded, thumbprint) = IdentityKeyEncoder.Decode(encoded, new[] { issuer });
                Assert.Equal("S-1", decoded.Serial);
                Assert.Equal(issuer.Thumbprint, thumbprint);

                // A certificate that did not sign the key cannot verify it, even though it is a CA
                // too.
                Assert.Throws<AuthenticationException>(() => IdentityKeyEncoder.Decode(encoded, new[] { other }));

                // Corrupts one byte of the encoding, which needs more than 10 bytes. Any exception
                // is accepted, since the damage may surface while parsing or while checking the
                // signature.
                encoded[10] ^= 0xFF;
                Assert.ThrowsAny<Exception>(() => IdentityKeyEncoder.Decode(encoded, new[] { issuer }));
            }
        }
    }
}
