namespace SIDEXISNG
{
    /// <summary>
    /// Null fallbacks for the values the options manager writes out.
    /// </summary>
    internal static class ObjectExtensions
    {
        /// <summary><paramref name="value"/>, or <paramref name="defaultValue"/> when it is null.</summary>
        public static T GetValueOrDefault<T>(T value, T defaultValue) where T : class
        {
            return value ?? defaultValue;
        }
    }
}
