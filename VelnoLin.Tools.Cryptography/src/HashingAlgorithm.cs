using System;
using System.Security.Cryptography;
using System.Text;

namespace VelnoLin.Tools.Cryptography
{
    /// <summary>Content hashes of media data (e.g. to recognise a file that was imported before).</summary>
    public static class HashingAlgorithm
    {
        public enum HashAlgorithmType
        {
            SHA1,
            SHA256,
            SHA384,
            SHA512,
            Sha1 = SHA1,
            Sha256 = SHA256,
            Sha384 = SHA384,
            Sha512 = SHA512
        }

        /// <summary>
        /// The hash of <paramref name="data"/> as upper-case hexadecimal text (SHA-256 unless another
        /// algorithm is given). Throws <see cref="ArgumentNullException"/> for null data.
        /// </summary>
        public static string ComputeHash(byte[] data, HashAlgorithmType algorithmType = HashAlgorithmType.SHA256)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            using (var algorithm = Create(algorithmType))
            {
                var hash = algorithm.ComputeHash(data);
                var text = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    text.Append(b.ToString("X2"));
                return text.ToString();
            }
        }

        private static HashAlgorithm Create(HashAlgorithmType algorithmType)
        {
            switch (algorithmType)
            {
                case HashAlgorithmType.SHA1: return SHA1.Create();
                case HashAlgorithmType.SHA384: return SHA384.Create();
                case HashAlgorithmType.SHA512: return SHA512.Create();
                default: return SHA256.Create();
            }
        }
    }
}
