namespace Evvovik.Sidexis.Business.Common.Contracts.Security
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/dotnet/api/system.net.httprequestheader?view=netcore-3.1
    /// https://docs.microsoft.com/en-us/dotnet/api/system.net.http.headers.httprequestheaders?view=netcore-3.1
    /// </summary>
    public static class WellKnownHttpHeaderNames
    {
        /// <summary>
        /// Uniquely identifies the Server/Database record in a multi-server configuration.
        /// </summary>
        public const string SidexisServerUid = "SidexisServerUID";

        /// <summary>
        /// Uniquely identifies the Client/Workstation record in a multi-server configuration.
        /// </summary>
        public const string SidexisClientUid = "SidexisClientUID";

        /// <summary>
        /// Contains an authenticated AccessToken GUID (Currently SessionId)
        /// </summary>
        public const string SidexisAccessToken = "SidexisAccessToken";
    }
}
