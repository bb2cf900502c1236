using System.Configuration;

namespace Evvovik.SystemHealth.Configuration
{
    /// <summary>
    /// Rating thresholds of a timed measurement in milliseconds: faster than GreenThreshold is
    /// green, faster than YellowThreshold yellow, else red (each caller decides whether a value
    /// equal to a threshold counts as below it).
    /// </summary>
    public abstract class ThresholdConfiguration : ConfigurationElement
    {
        [ConfigurationProperty("greenThreshold", DefaultValue = 0L)]
        public long GreenThreshold
        {
            get => (long)base["greenThreshold"];
            set => base["greenThreshold"] = value;
        }

        [ConfigurationProperty("yellowThreshold", DefaultValue = 0L)]
        public long YellowThreshold
        {
            get => (long)base["yellowThreshold"];
            set => base["yellowThreshold"] = value;
        }
    }

    /// <summary>
    /// Thresholds of one speed test, keyed by the test's buffer size name (e.g. "1KiloByte").
    /// </summary>
    public class SpeedTestConfiguration : ThresholdConfiguration
    {
        [ConfigurationProperty("key", IsKey = true, IsRequired = true)]
        public string Key
        {
            get => (string)base["key"];
            set => base["key"] = value;
        }
    }

    /// <summary>
    /// Speed test thresholds, one entry per buffer size.
    /// </summary>
    [ConfigurationCollection(typeof(SpeedTestConfiguration))]
    public class SpeedTestConfigurationCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// The entry with the given key, or null.
        /// </summary>
        public new SpeedTestConfiguration this[string key] => (SpeedTestConfiguration)BaseGet(key);

        protected override ConfigurationElement CreateNewElement() => new SpeedTestConfiguration();

        protected override object GetElementKey(ConfigurationElement element) => ((SpeedTestConfiguration)element).Key;
    }

    /// <summary>
    /// Thresholds and size of one database measurement: NumberOfItems is the number of commits
    /// or reads it runs.
    /// </summary>
    public class DatabaseMeasurementConfiguration : ThresholdConfiguration
    {
        [ConfigurationProperty("measurementType", IsKey = true, IsRequired = true)]
        public EnumMeasurementType MeasurementType
        {
            get => (EnumMeasurementType)base["measurementType"];
            set => base["measurementType"] = value;
        }

        [ConfigurationProperty("numberOfItems", DefaultValue = 1)]
        public int NumberOfItems
        {
            get => (int)base["numberOfItems"];
            set => base["numberOfItems"] = value;
        }
    }

    /// <summary>
    /// One notification flow measurement: how many notifications are sent, how long (ms) the
    /// client waits for them, and the rating thresholds.
    /// </summary>
    public class NotificationMeasurementConfiguration : ThresholdConfiguration
    {
        [ConfigurationProperty("measurementType", IsKey = true, IsRequired = true)]
        public EnumMeasurementType MeasurementType
        {
            get => (EnumMeasurementType)base["measurementType"];
            set => base["measurementType"] = value;
        }

        [ConfigurationProperty("numberOfNotifications", DefaultValue = 1)]
        public int NumberOfNotifications
        {
            get => (int)base["numberOfNotifications"];
            set => base["numberOfNotifications"] = value;
        }

        [ConfigurationProperty("timeout", DefaultValue = 10000)]
        public int Timeout
        {
            get => (int)base["timeout"];
            set => base["timeout"] = value;
        }
    }

    /// <summary>
    /// Notification measurements, one entry per measurement type.
    /// </summary>
    [ConfigurationCollection(typeof(NotificationMeasurementConfiguration))]
    public class NotificationMeasurementConfigurationCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new NotificationMeasurementConfiguration();

        protected override object GetElementKey(ConfigurationElement element) => ((NotificationMeasurementConfiguration)element).MeasurementType;
    }
}
