using System.Configuration;

namespace Evvovik.SystemHealth.Configuration
{
    /// <summary>
    /// Warning thresholds of the server's free disk space and RAM utilization.
    /// </summary>
    public class SystemInformationConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("diskUtilization")]
        public DiskWarningConfiguration DiskUtilization => (DiskWarningConfiguration)base["diskUtilization"];

        [ConfigurationProperty("ramUtilization")]
        public RamWarningConfiguration RamUtilization => (RamWarningConfiguration)base["ramUtilization"];
    }

    /// <summary>
    /// Free disk space (whole GB) below which a partition is rated yellow or red.
    /// </summary>
    public class DiskWarningConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("yellowThresholdInGB", DefaultValue = 20UL)]
        public ulong YellowThresholdInGB
        {
            get => (ulong)base["yellowThresholdInGB"];
            set => base["yellowThresholdInGB"] = value;
        }

        [ConfigurationProperty("redThresholdInGB", DefaultValue = 10UL)]
        public ulong RedThresholdInGB
        {
            get => (ulong)base["redThresholdInGB"];
            set => base["redThresholdInGB"] = value;
        }
    }

    /// <summary>
    /// RAM utilization (percent) from which the server is rated yellow or red.
    /// </summary>
    public class RamWarningConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("yellowThresholdInPercent", DefaultValue = 80.0)]
        public double YellowThresholdInPercent
        {
            get => (double)base["yellowThresholdInPercent"];
            set => base["yellowThresholdInPercent"] = value;
        }

        [ConfigurationProperty("redThresholdInPercent", DefaultValue = 90.0)]
        public double RedThresholdInPercent
        {
            get => (double)base["redThresholdInPercent"];
            set => base["redThresholdInPercent"] = value;
        }
    }
}
