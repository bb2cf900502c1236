/*
 * Fixed values shared across the server: API version, pipe name, multicast listen port and an
 * identifier.
 */
namespace SidexisLinkServer.Configuration
{
    public class Api
    {
        public const string Version = "1.2";
        public const string PipeName = "SidexisLinkPipe";
        public const int MultiCastListenPort = 9050;
        public const string ApiV4Guid = "API_V4_GUID_PLACEHOLDER";
    }
}
