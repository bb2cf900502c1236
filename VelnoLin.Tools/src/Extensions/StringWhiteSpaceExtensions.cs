namespace VelnoLin.Tools.Extensions
{
    public static class StringWhiteSpaceExtensions
    {
        /// <summary>Same as <see cref="string.IsNullOrWhiteSpace(string)"/>, in extension form.</summary>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
