/*
 * Works out which device plugins stay excluded by merging three built-in defaults with the
 * excluded and included plugin lists of a configuration section. GetExcludedDevicePlugins reads
 * both lists through ToPluginIdentifiers, adds the defaults to the exclusions and then subtracts
 * the inclusions. The defaults are identifiers built once in the static constructor. Any exception
 * while reading the configuration yields just the defaults.
 */
using System.Collections.Generic;
using System.Linq;
using Evvovik.MediaStorage;

namespace Evvovik.SidexisXGStub.RenbeDex.Configuration
{
    public abstract class ExcludedPluginsProvider
    {
        private static readonly PluginIdentifier _pluginIdentifier_XIOS_USB;
        private static readonly PluginIdentifier _pluginIdentifier_XIOS_PLUS_USB;
        private static readonly PluginIdentifier _pluginIdentifier_XIOS_XG;
        
        public static List<PluginIdentifier> GetExcludedDevicePlugins(LegacyConfigurationSection configurationSection)
        {
            var pluginsExcludedByDefault = GetPluginsThatAreExcludedByDefault();

            try
            {
                var excludedPluginsFromConfig = GetExcludedPluginsFromConfig(configurationSection);
                var includedPluginsFromConfig = GetIncludedPluginsFromConfig(configurationSection);

                excludedPluginsFromConfig.AddRange(pluginsExcludedByDefault);
                // Except compares by Guid and returns distinct items, so duplicates collapse and
                // an inclusion overrides both a config exclusion and a default. For example,
                // excluding plugin A and including the XIOS_USB Guid yields A, XIOS Plus USB and
                // XIOS XG, in that order.
                return excludedPluginsFromConfig.Except(includedPluginsFromConfig).ToList();
            }
            catch
            {
                
            }

            // Reached only after an exception, such as a null section or an unparsable guid, so
            // config inclusions cannot remove defaults in that case.
            return pluginsExcludedByDefault;
        }
        
        public static List<PluginIdentifier> GetPluginsThatAreExcludedByDefault()
        {
            // Returns a new list on each call, holding the same three identifier instances.
            return new List<PluginIdentifier>() { _pluginIdentifier_XIOS_USB, _pluginIdentifier_XIOS_PLUS_USB, _pluginIdentifier_XIOS_XG };
        }

        private static List<PluginIdentifier> GetExcludedPluginsFromConfig(LegacyConfigurationSection configurationSection)
        {
            return ToPluginIdentifiers(configurationSection?.ExcludedDevicePlugins);
        }

        private static List<PluginIdentifier> GetIncludedPluginsFromConfig(LegacyConfigurationSection configurationSection)
        {
            return ToPluginIdentifiers(configurationSection?.IncludedDevicePlugins);
        }

        private static List<PluginIdentifier> ToPluginIdentifiers(PluginConfigurationCollection pluginCollection)
        {
            // Guid.Parse throws FormatException on a malformed guid string, and Cast throws on a
            // null collection (also reached through a null section via ?.); either exception lands
            // in the caller's catch.
            return pluginCollection.Cast<PluginConfigurationElement>().Select(devicePlugin => new PluginIdentifier(devicePlugin.Name, System.Guid.Parse(devicePlugin.Guid))).ToList();
        }

        /// <summary>
        /// Fills the three default identifiers before any static member is used; their Guids come
        /// from XGPluginGuids.
        /// </summary>
        static ExcludedPluginsProvider()
        {
            _pluginIdentifier_XIOS_USB = new PluginIdentifier("XIOS", XGPluginGuids.XIOS_USB);
            _pluginIdentifier_XIOS_PLUS_USB = new PluginIdentifier("XIOS Plus USB", XGPluginGuids.XIOS_PLUS_USB);
            _pluginIdentifier_XIOS_XG = new PluginIdentifier("XIOS XG", XGPluginGuids.XIOS_XG);
        }
    }
}
