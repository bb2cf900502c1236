using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.Configuration
{
    /// <summary>
    /// Picks the export plug-ins the settings page offers.
    /// </summary>
    public static class SupportedPluginsProvider
    {
        /// <summary>
        /// Every plug-in registered with the factory (activated or not), except those whose
        /// identifier the configuration lists as not supported (compared ignoring case).
        /// </summary>
        public static IEnumerable<ExportPluginInfo> GetRegisteredAndSupportedPlugins(ExportPluginConfiguration pluginConfiguration, IExportPluginsFactory exportPluginsFactory)
        {
            var notSupported = new HashSet<string>(
                (pluginConfiguration?.NotSupportedPlugins ?? new List<ExportPluginConfigurationItem>())
                    .Where(item => item?.Identifier != null)
                    .Select(item => item.Identifier),
                StringComparer.InvariantCultureIgnoreCase);

            return exportPluginsFactory.GetAllExportPlugins()
                .Where(plugin => plugin.PersistenceIdentifier == null || !notSupported.Contains(plugin.PersistenceIdentifier))
                .ToList();
        }
    }
}
