namespace VelnoLin.Data.Services.Client
{
    /// <summary>
    /// Names of the request headers by which a data service client identifies itself.
    /// </summary>
    public static class ClientRequestKeys
    {
        /// <summary>
        /// Carries the identifier of the client instance that sent the request.
        /// </summary>
        public const string ClientRequestKey = "X-Client-Request-Key";

        /// <summary>
        /// Carries the API key of the client; not sent when the client has none.
        /// </summary>
        public const string ApiKey = "X-Api-Key";
    }
}
