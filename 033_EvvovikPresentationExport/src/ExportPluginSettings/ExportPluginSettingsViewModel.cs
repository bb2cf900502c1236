/*
 * Builds the rows of the plug-in settings page and writes their activation states back. On
 * construction, the registered and supported plug-ins are paired with the stored configuration to
 * get each row's state, and every row reports edits through the callback that marks the page
 * modified. Save reads the stored configuration again, carries its unsupported entries over, and
 * replaces the supported list with one entry per row.
 */
using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    public class ExportPluginSettingsViewModel : ViewModelBase
    {
        private readonly ExportPluginConfigurationProvider _provider;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly Action<bool> _onModifiedChanged;

        public ExportPluginSettingsViewModel(ExportPluginConfigurationProvider provider, IExportPluginsFactory exportPluginsFactory, Action<bool> onModifiedChanged)
        {
            _onModifiedChanged = onModifiedChanged;
            _exportPluginsFactory = exportPluginsFactory;
            _provider = provider;

            // The stored configuration is loaded twice here, once to filter the plug-ins and once
            // to look up their states.
            ExportPluginInfos = TransformExportPluginInfosToViewModels(GetSupportedPlugins(), _provider.LoadPluginConfiguration());
        }

        public IEnumerable<ExportPluginItemViewModel> ExportPluginInfos { get; }

        public void Save()
        {
            // Read again so that entries for unsupported plug-ins, which have no row, survive the
            // save.
            var currentConfig = _provider.LoadPluginConfiguration();

            var newConfig = new ExportPluginConfiguration
            {
                NotSupportedPlugins = currentConfig.NotSupportedPlugins.ToList(),
                SupportedPlugins = ExportPluginInfos.Select(exportPluginItemViewModel => (new ExportPluginConfigurationItem
                {
                    Identifier = exportPluginItemViewModel.PersistenceIdentifier,
                    ActivationState = exportPluginItemViewModel.ActivationState
                })).ToList()

            };

            _provider.SavePluginConfiguration(newConfig);
        }

        private IEnumerable<ExportPluginItemViewModel> TransformExportPluginInfosToViewModels(IEnumerable<ExportPluginInfo> supportedPlugins, ExportPluginConfiguration pluginConfig)
        {
            // ToList builds the rows once; a lazy Select would create fresh rows on each
            // enumeration of ExportPluginInfos and lose the edits.
            return supportedPlugins.Select(exportPluginInfo => new ExportPluginItemViewModel(exportPluginInfo.PersistenceIdentifier, exportPluginInfo.Instance,
                    GetActivationState(pluginConfig, exportPluginInfo.PersistenceIdentifier),
                        () => { _onModifiedChanged(true); })).ToList();
        }

        private IEnumerable<ExportPluginInfo> GetSupportedPlugins()
        {
            return SupportedPluginsProvider.GetRegisteredAndSupportedPlugins(_provider.LoadPluginConfiguration(), _exportPluginsFactory);
        }

        private static bool GetActivationState(ExportPluginConfiguration exportPluginConfig, string persistenceIdentifier)
        {
            foreach (var item in exportPluginConfig.SupportedPlugins)
            {
                // Identifiers match case-insensitively, so a stored "emailexportplugin" matches
                // "EMailExportPlugin".
                if (string.Compare(item.Identifier, persistenceIdentifier, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return item.ActivationState;
                }
            }

            // A plug-in with no stored entry starts enabled.
            return true;
        }
    }
}
