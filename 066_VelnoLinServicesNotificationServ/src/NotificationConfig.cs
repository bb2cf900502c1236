/*
 * Reads the notification on/off flag once, in a static constructor, from the "NotificationConfig"
 * name/value section of the executable's configuration. IsEnabled falls back to true when the
 * section is absent, has another type, or reading it throws.
 */
using System;
using System.Configuration;
namespace VelnoLin.Services.NotificationService.Types
{
    public class NotificationConfig
    {
        public static bool IsEnabled { get; }
        public static bool IsServerSideTracingEnabled { get; }
        public static bool IsClientSideTracingEnabled { get; }

        static NotificationConfig()
        {
            try
            {
                Configuration webConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // The section's presence is checked on the opened exe configuration, and the
                // section is then read through ConfigurationManager.GetSection.
                if (webConfig.GetSection("NotificationConfig") != null)
                {
                    var section = ConfigurationManager.GetSection("NotificationConfig") as System.Collections.Specialized.NameValueCollection;
                    // A missing or unparsable "IsEnabled" value also yields true, because true is
                    // the default passed to GetConfigurationValue.
                    IsEnabled = section == null || section.GetConfigurationValue("IsEnabled", true);
                }
                else
                {
                    IsEnabled = true;
                }
            }
            catch (Exception)
            {
                IsEnabled = true;
            }
        }
    }
}
