/*
 * Reads and writes the export plugin settings, and calls registered callbacks after each save.
 * Loading merges two scopes: it returns the station-specific object, but with NotSupportedPlugins
 * replaced by the global list, so that list comes only from global settings. Saving writes the
 * whole object back to station scope only, then runs every observer in registration order.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    public class ExportPluginConfigurationProvider
    {
        private readonly IOwsCategorizedConfiguration _configuration;
        /// <summary>
        /// Filled by RegisterForExportPluginConfigurationChanges and never emptied here, so a
        /// callback registered twice runs twice on each save.
        /// </summary>
        private readonly List<Action> _exportPluginConfigurationChangedObservers = new List<Action>();

        public ExportPluginConfigurationProvider(IOwsCategorizedConfiguration configuration)
        {
            _configuration = configuration;
        }

        public ExportPluginConfiguration LoadPluginConfiguration()
        {
            var stationSpecificPluginConfiguration = _configuration.LoadStationSpecificConfigurationFor<ExportPluginConfiguration>();
            var globalConfiguration = _configuration.LoadGlobalConfigurationFor<ExportPluginConfiguration>();
            stationSpecificPluginConfiguration.NotSupportedPlugins = globalConfiguration.NotSupportedPlugins;
            return stationSpecificPluginConfiguration;
        }

        public void SavePluginConfiguration(ExportPluginConfiguration pluginConfiguration)
        {
            _configuration.StoreStationSpecificConfigurationFor(pluginConfiguration);
            // Observers run only after the store call returns, and List.ForEach stops at the first
            // observer that throws, so later observers are not called.
            _exportPluginConfigurationChangedObservers.ForEach(o => o());
        }

        internal void RegisterForExportPluginConfigurationChanges(Action action)
        {
            _exportPluginConfigurationChangedObservers.Add(action);
        }

    }
}
