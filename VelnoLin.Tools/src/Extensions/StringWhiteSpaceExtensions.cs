namespace VelnoLin.Tools.Extensions
{
    public static class StringWhiteSpaceExtensions
    {
        /// <summary>Same as <see cref="string.IsNullOrWhiteSpace(string)"/>, in extension form.</summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>True if the string has a character that is not white space.</summary>
        public static bool IsNotNullOrWhiteSpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
