using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Cryptography.Signature
{
    /// <summary>
    /// Signs data with a certificate's private key and checks such signatures with its public key
    /// (SHA-256; RSA with PKCS#1 padding, or ECDSA).
    /// </summary>
    public static class DataSignatureHandler
    {
        public static byte[] ComputeSignature(X509Certificate2 certificate, byte[] data)
        {
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // RSA is tried first, and ECDSA only when the certificate has no RSA private key. Each
            // key is disposed after use.
            using (var rsa = certificate.GetRSAPrivateKey())
            {
                if (rsa != null)
                    return rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }

            using (var ecdsa = certificate.GetECDsaPrivateKey())
            {
                if (ecdsa != null)
                    return ecdsa.SignData(data, HashAlgorithmName.SHA256);
            }

            throw new CryptographicException($"The certificate '{certificate.Subject}' has no private key to sign with.");
        }

        public static bool CheckSignature(X509Certificate2 certificate, byte[] data, byte[] signature)
        {
            // Missing input gives false rather than an exception, unlike signing.
            if (certificate == null || data == null || signature == null)
                return false;

            using (var rsa = certificate.GetRSAPublicKey())
            {
                if (rsa != null)
                    return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }

            using (var ecdsa = certificate.GetECDsaPublicKey())
            {
                if (ecdsa != null)
                    return ecdsa.VerifyData(data, signature, HashAlgorithmName.SHA256);
            }

            // A certificate with neither key type verifies nothing.
            return false;
        }
    }
}
