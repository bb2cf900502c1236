using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Evvovik.Sidexis.Security;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// The certificate the server's TLS addresses present: the server certificate that installation put in the
    /// certificate store (<see cref="WellKnownCertificates.SidexisServer"/>), else one made at start for this machine
    /// (its name, "localhost" and 127.0.0.1), valid for a year.
    /// </summary>
    public static class ServerCertificate
    {
        public static X509Certificate2 GetOrCreate()
        {
            return OwsCertificateStore.GetInstance().TryGetCertificate(WellKnownCertificates.SidexisServer) ?? CreateForThisMachine();
        }

        public static X509Certificate2 CreateForThisMachine()
        {
            var password = Guid.NewGuid().ToString("N");
            return new X509Certificate2(CreatePkcs12ForThisMachine(password), password, X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// A new certificate for this machine with its private key, as a PKCS#12 file protected by <paramref name="password"/>.
        /// </summary>
        public static byte[] CreatePkcs12ForThisMachine(string password)
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            var keyPair = keyGenerator.GenerateKeyPair();

            var name = new X509Name("CN=" + Environment.MachineName);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(120, random));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(keyPair.Public);
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new[]
            {
                new GeneralName(GeneralName.DnsName, Environment.MachineName),
                new GeneralName(GeneralName.DnsName, "localhost"),
                new GeneralName(GeneralName.IPAddress, "127.0.0.1")
            }));
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.id_kp_serverAuth));
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keyPair.Private, random));

            // Triple DES for key and certificate: the PKCS#12 form every runtime's import reads.
            var store = new Pkcs12StoreBuilder()
                .SetKeyAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                .SetCertAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                .Build();
            store.SetKeyEntry("server", new AsymmetricKeyEntry(keyPair.Private), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), random);
                return stream.ToArray();
            }
        }
    }
}
