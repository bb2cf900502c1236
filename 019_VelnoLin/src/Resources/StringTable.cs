/*
 * Decodes a built-in byte table once, in the static constructor, and serves fixed UTF-8 slices of
 * it through eleven accessors. Each accessor checks its own slot in a shared cache, decodes its
 * slice on the first call and returns the cached string after that. The authentication filters get
 * the strings they compare, put into claims and headers, or use as reason phrases from here.
 */
namespace Resources
{
    internal class StringTable
    {
        /// <summary>
        /// Decoded in place by the static constructor. The accessors' offset/length pairs cover it
        /// back to back: each slice starts where the one before ends, and the last ends at offset
        /// 281.
        /// </summary>
        internal static byte[] encodedBytes;
        /// <summary>
        /// Has one slot per accessor, indexed 0 to 10. A null slot means that string has not been
        /// decoded yet.
        /// </summary>
        internal static string[] cachedStrings;

        static StringTable()
        {
            // The size must be one more than the highest accessor index.
            cachedStrings = new string[11];
            encodedBytes = new byte[] { 216, 206, 201, 197, 195, 146, 206, 204, 209, 202, 195, 200, 213, 200, 137, 157, 130, 142, 129, 148, 143, 215, 200, 201, 194, 137, 159, 158, 197, 212, 220, 208, 231, 234, 251, 167, 246, 226, 224, 254, 237, 226, 240, 175, 233, 245, 227, 170, 237, 232, 183, 171, 174, 175, 169, 178, 162, 166, 191, 248, 242, 242, 250, 225, 131, 159, 145, 198, 141, 131, 141, 132, 143, 144, 207, 143, 135, 138, 129, 182, 147, 159, 157, 129, 151, 140, 191, 146, 156, 128, 133, 156, 147, 133, 182, 148, 185, 162, 171, 161, 186, 187, 188, 190, 226, 170, 179, 225, 180, 162, 181, 176, 179, 169, 189, 189, 139, 177, 183, 179, 189, 164, 190, 241, 163, 164, 177, 167, 10, 68, 90, 9, 79, 90, 88, 69, 71, 77, 84, 72, 69, 70, 80, 76, 85, 85, 24, 77, 81, 84, 89, 83, 123, 93, 83, 94, 91, 71, 88, 80, 126, 110, 40, 38, 46, 102, 98, 123, 99, 111, 105, 101, 38, 114, 119, 96, 104, 59, 119, 107, 62, 126, 105, 105, 122, 118, 126, 101, 127, 116, 117, 97, 3, 4, 6, 73, 26, 0, 7, 8, 12, 42, 14, 21, 3, 21, 10, 4, 22, 91, 11, 28, 12, 9, 25, 15, 82, 22, 2, 3, 25, 5, 58, 26, 106, 36, 58, 105, 39, 33, 58, 44, 46, 42, 36, 97, 39, 50, 48, 45, 63, 53, 44, 48, 61, 62, 40, 52, 61, 61, 112, 37, 57, 60, 49, 59, 138, 205, 199, 220, 192, 203, 140, 196, 204, 131, 210, 196, 215, 210, 193, 214, 206, 155, 208, 220, 223, 219, 217, 207, 156 };
            for (int i = 0; i < encodedBytes.Length; i++)
            {
                // Each byte is XORed with its own position and a fixed key. The cast keeps the low
                // 8 bits, so positions past 255 still give valid bytes. This must finish before
                // any accessor reads a slice.
                encodedBytes[i] = (byte)(encodedBytes[i] ^ i ^ 170);
            }
        }

        private static string GetString(int index, int offset, int length)
        {
            // Reads length bytes from offset as UTF-8 text. The cache is written without a lock,
            // so two threads making the first call at the same time can both decode and store an
            // equal string.
            string value = System.Text.Encoding.UTF8.GetString(encodedBytes, offset, length);
            cachedStrings[index] = value;
            return value;
        }

        /// <summary>
        /// For example, GetSchemeName finds slot 1 null on its first call and decodes bytes 6 to 10
        /// (offset 6, length 5). Later calls return the cached string through the ?? operator.
        /// </summary>
        public static string GetRealmPrefix() => cachedStrings[0] ?? GetString(0, 0, 6);

        public static string GetSchemeName() => cachedStrings[1] ?? GetString(1, 6, 5);

        public static string GetEncodingName() => cachedStrings[2] ?? GetString(2, 11, 10);

        public static string GetClaimTypeName() => cachedStrings[3] ?? GetString(3, 21, 58);

        public static string GetClaimValueText() => cachedStrings[4] ?? GetString(4, 79, 15);

        public static string GetAuthenticationType() => cachedStrings[5] ?? GetString(5, 94, 5);

        public static string GetHttpsRequiredReason() => cachedStrings[6] ?? GetString(6, 99, 17);

        public static string GetInvalidCredentialsReason() => cachedStrings[7] ?? GetString(7, 116, 36);

        public static string GetDecryptionFailedReason() => cachedStrings[8] ?? GetString(8, 152, 49);

        public static string GetServerErrorReason() => cachedStrings[9] ?? GetString(9, 201, 21);

        public static string GetMissingCredentialsReason() => cachedStrings[10] ?? GetString(10, 222, 59);
    }
}
