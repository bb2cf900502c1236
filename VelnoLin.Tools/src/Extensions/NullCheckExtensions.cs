namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Null checks written as calls on the instance.
    /// </summary>
    public static class NullCheckExtensions
    {
        /// <summary>True when <paramref name="instance"/> is null.</summary>
        public static bool IsNull<T>(this T instance) where T : class
        {
            return instance == null;
        }
    }
}
