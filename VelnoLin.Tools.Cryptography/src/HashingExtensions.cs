namespace VelnoLin.Tools.Cryptography
{
    public static class HashingExtensions
    {
        /// <summary>Extension form of <see cref="HashingAlgorithm.ComputeHash"/> (SHA-256 unless another algorithm is given).</summary>
        public static string ComputeHash(this byte[] data, HashingAlgorithm.HashAlgorithmType algorithmType = HashingAlgorithm.HashAlgorithmType.SHA256)
        {
            return HashingAlgorithm.ComputeHash(data, algorithmType);
        }
    }
}
