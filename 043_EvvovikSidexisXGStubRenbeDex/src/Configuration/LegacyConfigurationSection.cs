using System.Configuration;

namespace Evvovik.SidexisXGStub.RenbeDex.Configuration
{
    /// <summary>
    /// Configuration section of the legacy bridge: the device plugins to leave out beyond the
    /// defaults, and those to keep although they are left out by default.
    /// </summary>
    public class LegacyConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("excludedDevicePlugins", IsRequired = false)]
        public PluginConfigurationCollection ExcludedDevicePlugins
        {
            get => (PluginConfigurationCollection)this["excludedDevicePlugins"];
        }

        [ConfigurationProperty("includedDevicePlugins", IsRequired = false)]
        public PluginConfigurationCollection IncludedDevicePlugins
        {
            get => (PluginConfigurationCollection)this["includedDevicePlugins"];
        }
    }
}
