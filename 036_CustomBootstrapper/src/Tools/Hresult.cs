namespace CustomBootstrapper.Tools
{
    /// <summary>
    /// Utility class containing HRESULT values and methods.
    /// </summary>
    internal class Hresult
    {
        /// <summary>
        /// Gets a value indicating whether the the return value indicates success
        /// </summary>
        /// <param name="status">The status to check.</param>
        /// <returns>A value indicating whether the the return value indicates success</returns>
        public static bool Succeeded(int status)
        {
            // HRESULTs with the sign bit clear succeed, for example S_FALSE (1); any negative
            // value is a failure.
            return 0 <= status;
        }
    }
}
