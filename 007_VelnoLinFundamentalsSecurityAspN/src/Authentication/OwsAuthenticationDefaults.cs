namespace VelnoLin.Fundamentals.Security.AspNetCore.Authentication
{
    /// <summary>
    /// Authentication defaults for resource owner server (OWS)
    /// </summary>
    public static class OwsAuthenticationDefaults
    {

        /// <summary>
        /// The default scheme.
        /// </summary>
        public const string AUTHENTICATION_SCHEME = "Bearer";
    }
}
