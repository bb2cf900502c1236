using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;

namespace VelnoLin.Fundamentals.Cryptography.Encryption
{
    /// <summary>
    /// Encrypts data with the data encryption certificate: each message gets a fresh AES key and
    /// IV, which travel RSA-encrypted (OAEP) with the certificate's public key ahead of
    /// the AES cipher text: [key block length (Int32)][key block][cipher text].
    /// </summary>
    public sealed class DataEncryptor : IDataEncryptor
    {
        private static readonly object _initializationLock = new object();

        private readonly X509Certificate2 _certificate;

        private DataEncryptor(X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        /// <summary>
        /// The encryptor set up by <see cref="Initialize"/>; null before.
        /// </summary>
        public static IDataEncryptor Instance { get; private set; }

        /// <summary>
        /// Loads the named certificate, which must be a valid encryption certificate under the
        /// pinned certificates and come with its private key, and makes it the data encryption key.
        /// </summary>
        public static void Initialize(string dataEncryptionCertificateName, IEnumerable<string> pinnedCertificateNames)
        {
            lock (_initializationLock)
            {
                var certificate = OwsCertificateStore.GetInstance().GetCertificate(dataEncryptionCertificateName);

                if (!CertificateValidator.IsEncryptionCertificateValid(certificate, pinnedCertificateNames))
                {
                    certificate.Dispose();
                    throw new CryptographicException($"The data encryption certificate '{dataEncryptionCertificateName}' is not valid.");
                }

                certificate.AssertAccessiblePrivateKey();

                Instance = new DataEncryptor(certificate);
            }
        }

        public byte[] Encrypt(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            using (var aes = Aes.Create())
            {
                aes.GenerateKey();
                aes.GenerateIV();

                byte[] keyBlock;
                using (var rsa = _certificate.GetRSAPublicKey())
                {
                    var keyAndIv = new byte[aes.Key.Length + aes.IV.Length];
                    Buffer.BlockCopy(aes.Key, 0, keyAndIv, 0, aes.Key.Length);
                    Buffer.BlockCopy(aes.IV, 0, keyAndIv, aes.Key.Length, aes.IV.Length);
                    keyBlock = rsa.Encrypt(keyAndIv, RSAEncryptionPadding.OaepSHA1);
                }

                var cipherText = AesEncryptor.Encrypt(data, aes.Key, aes.IV);

                using (var output = new MemoryStream())
                using (var writer = new BinaryWriter(output))
                {
                    writer.Write(keyBlock.Length);
                    writer.Write(keyBlock);
                    writer.Write(cipherText);
                    writer.Flush();
                    return output.ToArray();
                }
            }
        }

        public byte[] Decrypt(byte[] encryptedData)
        {
            if (encryptedData == null)
                throw new ArgumentNullException(nameof(encryptedData));

            using (var input = new MemoryStream(encryptedData))
            using (var reader = new BinaryReader(input))
            {
                var keyBlockLength = reader.ReadInt32();
                if (keyBlockLength <= 0 || keyBlockLength > encryptedData.Length - sizeof(int))
                    throw new CryptographicException("The encrypted data is malformed.");

                var keyBlock = reader.ReadBytes(keyBlockLength);
                var cipherText = reader.ReadBytes(encryptedData.Length - sizeof(int) - keyBlockLength);

                byte[] keyAndIv;
                using (var rsa = _certificate.GetRSAPrivateKey())
                {
                    keyAndIv = rsa.Decrypt(keyBlock, RSAEncryptionPadding.OaepSHA1);
                }

                // AES-256 key (32 bytes) followed by the 16-byte IV.
                if (keyAndIv.Length != 48)
                    throw new CryptographicException("The encrypted data key is malformed.");

                var key = new byte[32];
                var iv = new byte[16];
                Buffer.BlockCopy(keyAndIv, 0, key, 0, 32);
                Buffer.BlockCopy(keyAndIv, 32, iv, 0, 16);

                return AesEncryptor.Decrypt(cipherText, key, iv);
            }
        }
    }
}
