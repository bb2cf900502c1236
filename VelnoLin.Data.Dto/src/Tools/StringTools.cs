namespace VelnoLin.Data.Dto.Tools
{
    public static class StringTools
    {
        /// <summary>True if <paramref name="value"/> is neither null nor empty.</summary>
        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
