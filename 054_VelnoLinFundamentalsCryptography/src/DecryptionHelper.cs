using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using VelnoLin.Fundamentals.Cryptography.Types;

namespace VelnoLin.Fundamentals.Cryptography
{
    /// <summary>
    /// Reverses <see cref="EncryptionHelper"/>: the key is derived from the same id tag, so only
    /// the tag a text was encrypted with decrypts it.
    /// </summary>
    public static class DecryptionHelper
    {
        public static string Decrypt(
            string idTag,
            string cipherText)
        {
            // A null or empty tag or text is rejected before any decoding, with its own exception
            // type.
            if (string.IsNullOrEmpty(idTag) || string.IsNullOrEmpty(cipherText))
            {
                throw new DecryptionParameterException();
            }

            // Every later failure (bad Base64, wrong tag, broken padding) becomes the same
            // DecryptionProcessException, and the inner exception is not kept.
            try
            {
                // The password for the derivation is the Base64 of the tag's SHA-256: 32 bytes, or
                // 44 characters.
                return DecryptInternal(
                    Convert.ToBase64String(ComputeHashBytes(idTag)),
                    cipherText);
            }
            catch (Exception)
            {
                throw new DecryptionProcessException();
            }
        }

        private static string DecryptInternal(string encryptionKey, string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes decryptor = Aes.Create())
            {
                // Same derivation and salt as EncryptionHelper, so key and IV match the encryption.
                Rfc2898DeriveBytes kdv =
                    new Rfc2898DeriveBytes(
                        encryptionKey,
                        Encoding.ASCII.GetBytes("Jonas Berglund"));

                // Key and IV are taken from one derivation stream in this order. Swapping the two
                // reads changes both. 32 bytes gives AES-256.
                decryptor.Key = kdv.GetBytes(32);
                decryptor.IV = kdv.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, decryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        // Closing writes the final block and removes the padding before the memory
                        // stream is read.
                        cs.Close();
                    }

                    // The plain text is decoded as UTF-16, so text encrypted from another encoding
                    // comes out garbled.
                    return UnicodeEncoding.Unicode.GetString(ms.ToArray());
                }
            }
        }

        private static byte[] ComputeHashBytes(string message)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(message));
            }
        }
    }
}
