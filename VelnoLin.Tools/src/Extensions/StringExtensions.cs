namespace VelnoLin.Tools.Extensions
{
    public static class StringExtensions
    {
        /// <summary>Extension form of <see cref="string.IsNullOrEmpty(string)"/>.</summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>Negation of <see cref="IsNullOrEmpty(string)"/>.</summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
