/*
 * Collects export configurations and later turns each one into a WrappingExportPlugin registered
 * with the plugin factory. RegisterExport only buffers the configuration. Nothing reaches the
 * factory until RegisterExportPlugins runs, and configurations added after that call stay
 * unregistered.
 */
using System.Collections.Generic;
using Evvovik.Api.Common.V2.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Api.Common.V2.Internal.Export
{
    internal class ExportRegistrar : IExportRegistrar
    {
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly List<ExportConfiguration> _exportPlugins = new List<ExportConfiguration>();

        public ExportRegistrar(IExportPluginsFactory exportPluginsFactory)
        {
            _exportPluginsFactory = exportPluginsFactory;
        }

        public void RegisterExport(ExportConfiguration exportConfiguration)
        {
            _exportPlugins.Add(exportConfiguration);
        }

        public void RegisterExportPlugins()
        {
            foreach (var exportPlugin in _exportPlugins)
            {
                // The callback hands the captured configuration to each plugin instance the
                // factory creates for that name.
                _exportPluginsFactory.RegisterExportPlugin<WrappingExportPlugin>(
                    exportPlugin.Name, 
                    plugin => plugin.Initialize(exportPlugin));
            }
        }
    }
}
