namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// True when the text has at least one character.
        /// </summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
