/*
 * Reads the remote debugging port from the CefConfiguration section of the application config. It
 * returns zero when the section, key or value is missing, cannot be parsed, is not positive, or
 * reading it throws.
 */
namespace Evvovik.Api.AppServices.V4.Internal.ClientModule.Configuration
{
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Linq;

    internal static class CefConfiguration
    {
        internal static int GetRemoteDebuggingPort()
        {
            try
            {
                var settingsCollection = ConfigurationManager.GetSection("CefConfiguration") as NameValueCollection;

                var remoteDebuggingPortKey = settingsCollection?.AllKeys.SingleOrDefault(key => key == "RemoteDebuggingPort");
                if ((remoteDebuggingPortKey != null) && int.TryParse(settingsCollection[remoteDebuggingPortKey], out var port) && port > 0)
                {
                    return port;
                }
            }
            catch
            {
                // ignore
            }

            return 0;
        }
    }
}
