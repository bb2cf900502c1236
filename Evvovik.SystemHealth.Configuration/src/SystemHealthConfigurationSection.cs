using System.Configuration;

namespace Evvovik.SystemHealth.Configuration
{
    /// <summary>
    /// The &lt;systemHealth&gt; section of the application configuration: monitor cycles, warning
    /// thresholds of the system information and the thresholds of the speed and notification
    /// measurements.
    /// </summary>
    public class SystemHealthConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Name of the section in the configuration file.
        /// </summary>
        public const string SectionName = "systemHealth";

        /// <summary>
        /// Reads the section from the application configuration; without one the defaults apply.
        /// </summary>
        public static SystemHealthConfigurationSection GetSystemHealthConfiguration()
        {
            return ConfigurationManager.GetSection(SectionName) as SystemHealthConfigurationSection
                   ?? new SystemHealthConfigurationSection();
        }

        [ConfigurationProperty("systemHealthMonitor")]
        public SystemHealthMonitorConfiguration SystemHealthMonitor => (SystemHealthMonitorConfiguration)base["systemHealthMonitor"];

        [ConfigurationProperty("systemInformation")]
        public SystemInformationConfiguration SystemInformation => (SystemInformationConfiguration)base["systemInformation"];

        [ConfigurationProperty("networkSpeedTests")]
        public SpeedTestConfigurationCollection NetworkSpeedTests => (SpeedTestConfigurationCollection)base["networkSpeedTests"];

        [ConfigurationProperty("networkAndDiskSpeedTests")]
        public SpeedTestConfigurationCollection NetworkAndDiskSpeedTests => (SpeedTestConfigurationCollection)base["networkAndDiskSpeedTests"];

        [ConfigurationProperty("diskReadSpeedTests")]
        public SpeedTestConfigurationCollection DiskReadSpeedTests => (SpeedTestConfigurationCollection)base["diskReadSpeedTests"];

        [ConfigurationProperty("diskWriteSpeedTests")]
        public SpeedTestConfigurationCollection DiskWriteSpeedTests => (SpeedTestConfigurationCollection)base["diskWriteSpeedTests"];

        [ConfigurationProperty("notificationMeasurements")]
        public NotificationMeasurementConfigurationCollection NotificationMeasurements => (NotificationMeasurementConfigurationCollection)base["notificationMeasurements"];
    }
}
