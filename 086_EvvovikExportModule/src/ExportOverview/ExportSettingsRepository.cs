/*
 * Builds the export settings screen from stored configuration and writes it back. Plugin rows come
 * from the plugin factory, minus those whose identifier appears in the global not-supported list.
 * Each row's activation flag comes from the station-specific supported list. On save, the plugin
 * flags are stored first, then the configuration-changed callback runs, then the common export
 * options are stored. The edited view model is kept in a field between loading the view and a save
 * or discard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Settings;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Sidexis.Business.Common;

namespace Evvovik.ExportModule.ExportOverview
{
    public class ExportSettingsRepository : ViewModelBase
    {
        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly Content _content;
        private Action _configurationChangedCallback;
        private ExportSettingsViewModel _exportSettingsViewModel;

        internal ExportSettingsViewModel BuildExportSettingsViewModel(Action modified)
        {
            // Plugin rows are wired to HandlePluginModification rather than to modified, so
            // modified only reaches the common options.
            var pluginViewModels = BuildExportPluginViewModels(() => HandlePluginModification());
            var commonExportConfig = LoadCommonExportConfig();

            return new ExportSettingsViewModel(pluginViewModels, commonExportConfig, modified);
        }

        internal IEnumerable<ExportPluginSettingsItemViewModel> BuildExportPluginViewModels(Action modified)
        {
            var pluginConfiguration = LoadPluginConfiguration();

            var registeredPlugins = _exportPluginsFactory.GetExportPlugins();

            // Pairs every registered plugin with every not-supported entry and keeps the plugins
            // whose identifier matches one, ignoring case. For example, "abc" and "ABC" match, so
            // that plugin is excluded below.
            var includedRegisteredPlugins = registeredPlugins
                .SelectMany(registeredPlugin => pluginConfiguration.NotSupportedPlugins, (
                    registeredPlugin, notSupportedPlugin) => new
                    {
                        registeredPlugin,
                        notSupportedPlugin
                    })
                .Where(o => string.Equals(o.registeredPlugin.PersistenceIdentifier, o.notSupportedPlugin.Identifier,
                    StringComparison.InvariantCultureIgnoreCase))
                .Select(o => o.registeredPlugin);
            
            // Except removes the matched plugins and also collapses duplicate entries. ToList
            // creates the rows once, so the save later reads the flags edited in these rows rather
            // than in freshly built ones.
            return registeredPlugins.Except(includedRegisteredPlugins).Select(exportPluginInfo => 
                new ExportPluginSettingsItemViewModel(exportPluginInfo.PersistenceIdentifier, exportPluginInfo.Instance, 
                    IsPluginActive(exportPluginInfo, pluginConfiguration.SupportedPlugins), modified)).ToList();
        }

        /// <summary>
        /// Must be called before any save, because SaveExportPluginSettings invokes the stored
        /// callback directly.
        /// </summary>
        internal void RegisterForConfigurationChanges(Action callback)
        {
            _configurationChangedCallback = callback;
        }

        /// <summary>
        /// A plugin with no matching supported entry counts as active through DefaultIfEmpty(true).
        /// Two entries with the same identifier, ignoring case, make Single throw. The argument
        /// must be an ExportPluginInfo, or the cast throws.
        /// </summary>
        private static bool IsPluginActive(object exportPluginInfo, IEnumerable<ExportPluginConfigurationItem> supportedPlugins)
        {
            var persistenceId = ((ExportPluginInfo)exportPluginInfo).PersistenceIdentifier;

            return supportedPlugins.Where(configItem => Equals(configItem.Identifier, persistenceId))
                .Select(configItem => configItem.ActivationState)
                .DefaultIfEmpty(true).Single();
        }

        /// <summary>
        /// Unqualified Equals calls in this class resolve here and compare two strings ignoring
        /// case. Both arguments must be strings or null, and two nulls compare equal.
        /// </summary>
        private static bool Equals(object strA, object strB)
        {
            var comparisonResult = string.Compare((string)strA, (string)strB, StringComparison.InvariantCultureIgnoreCase);

            return comparisonResult == 0;
        }

        private void SaveExportPluginSettings(IEnumerable<ExportPluginSettingsItemViewModel> exportPluginItemViewModels)
        {
            var oldPluginConfiguration = LoadPluginConfiguration();

            // The not-supported list is carried over from the loaded configuration, while the
            // supported list is rebuilt wholly from the rows, one entry per row.
            var pluginConfiguration = new ExportPluginConfiguration
            {
                NotSupportedPlugins = oldPluginConfiguration.NotSupportedPlugins.ToList(),
                SupportedPlugins = exportPluginItemViewModels.Select(exportPluginItemViewModel =>
                    new ExportPluginConfigurationItem
                    {
                        Identifier = exportPluginItemViewModel.PersistenceIdentifier,
                        ActivationState = exportPluginItemViewModel.ActivationState
                    }).ToList()
            };

            _configuration.StoreStationSpecificConfigurationFor(pluginConfiguration);
            _configurationChangedCallback.Invoke();
        }

        private void SaveExportSettings(ExportSettingsViewModel exportSettingsViewModel)
        {
            SaveExportPluginSettings(exportSettingsViewModel.ExportPluginSettings);
            _configuration.StoreStationSpecificConfigurationFor(exportSettingsViewModel.CommonExportConfig);
        }

        /// <summary>
        /// Station settings supply the supported list, but the not-supported list always comes from
        /// the global configuration, replacing the station value.
        /// </summary>
        private ExportPluginConfiguration LoadPluginConfiguration()
        {
            var exportPluginConfiguration = _configuration.LoadStationSpecificConfigurationFor<ExportPluginConfiguration>();
            var notSupportedPlugins =
                _configuration.LoadGlobalConfigurationFor<ExportPluginConfiguration>().NotSupportedPlugins;

            exportPluginConfiguration.NotSupportedPlugins = notSupportedPlugins;

            return exportPluginConfiguration;
        }

        private CommonExportConfiguration LoadCommonExportConfig()
        {
            return _configuration.LoadStationSpecificConfigurationFor<CommonExportConfiguration>();
        }

        private object HandleViewLoading()
        {
            _exportSettingsViewModel = BuildExportSettingsViewModel(() => HandleModification());

            return new ExportSettingsView(_exportSettingsViewModel);
        }

        private void HandleModification()
        {
            _content.IsModified = true;
        }

        private void HandleSaveEvent(IContent settings)
        {
            SaveExportSettings(_exportSettingsViewModel);
        }

        private void HandleDiscardEvent(IContent settings)
        {
            // Drops unsaved edits; the next view load builds a fresh view model from stored
            // configuration.
            _exportSettingsViewModel = null;
        }

        private void HandlePluginModification()
        {
            _content.IsModified = true;
        }
    }
}
