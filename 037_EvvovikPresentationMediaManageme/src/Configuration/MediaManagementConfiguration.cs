/*
 * Reads, once on first use, the hardware-acceleration flag from the application's
 * MediaManagementConfiguration section and exposes it read-only.
 */
using System.Configuration;

namespace Evvovik.Presentation.MediaManagement.Configuration
{
    internal class MediaManagementConfiguration
    {
        private static readonly bool _isHardwareAccelerationEnabeled;

        static MediaManagementConfiguration()
        {
            var mediaManagementConfigurationNameValueCollection = ConfigurationManager.GetSection("MediaManagementConfiguration") as System.Collections.Specialized.NameValueCollection;
            // Without this section, or if it is not a name-value collection, the flag keeps its
            // default of false for the life of the process.
            if (mediaManagementConfigurationNameValueCollection != null)
            {
                _isHardwareAccelerationEnabeled = mediaManagementConfigurationNameValueCollection.GetConfigurationValue("IsHardwareAccelerationEnabled", false);
            }
        }


        public static bool IsHardwareAccelerationEnabled
        {
            get { return _isHardwareAccelerationEnabeled; }
        }
    }
}
