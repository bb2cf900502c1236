using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VelnoLin.Fundamentals.Cryptography.Encryption
{
    /// <summary>
    /// AES (CBC, PKCS#7) encryption of texts with a given key and IV; texts are UTF-8 and the
    /// cipher text is Base64.
    /// </summary>
    public static class AesEncryptor
    {
        public static string EncryptToBase64String(string plainText, byte[] key, byte[] iv)
        {
            // Empty text is allowed and encrypts to one padding block: 16 bytes, or 24 Base64
            // characters.
            if (plainText == null)
                throw new ArgumentNullException(nameof(plainText));

            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText), key, iv));
        }

        public static string DecryptFromBase64String(string cipherText, byte[] key, byte[] iv)
        {
            if (cipherText == null)
                throw new ArgumentNullException(nameof(cipherText));

            // A wrong key or IV usually throws a CryptographicException on the padding, but can
            // also give garbage text.
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipherText), key, iv));
        }

        /// <summary>
        /// Aes.Create defaults to CBC with PKCS#7. A key of 16, 24 or 32 bytes selects AES-128,
        /// -192 or -256, and the IV must be 16 bytes.
        /// </summary>
        internal static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(key, iv))
            {
                return Transform(data, encryptor);
            }
        }

        internal static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(key, iv))
            {
                return Transform(data, decryptor);
            }
        }

        private static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            using (var output = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                {
                    // Disposing the CryptoStream writes the final padded block. The output is read
                    // only after that; read sooner, it would lack the last block.
                    cryptoStream.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }
    }
}
