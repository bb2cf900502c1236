using System.Collections.Generic;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Export.Custom;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Api.Planning.V5.Internal.Export
{
    /// <summary>
    /// Collects the extensions' exports; RegisterExportPlugins hands them to the export area's plugin factory.
    /// </summary>
    internal class ExportRegistrar : IExportRegistrar
    {
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly List<CustomExportConfiguration> _exportPlugins = new List<CustomExportConfiguration>();

        public ExportRegistrar(IExportPluginsFactory exportPluginsFactory)
        {
            _exportPluginsFactory = exportPluginsFactory;
        }

        public void RegisterCustomExport(CustomExportConfiguration customExportConfiguration)
        {
            // Null configurations are rejected; duplicates are not, and each one becomes its own
            // plugin.
            Assertion.NotNull(customExportConfiguration, () => customExportConfiguration);
            _exportPlugins.Add(customExportConfiguration);
        }

        public void RegisterExportPlugins()
        {
            // Hands over only what was registered before this call; a second call registers
            // everything again.
            foreach (var exportConfiguration in _exportPlugins)
            {
                var configuration = exportConfiguration;
                // Registered under the configuration's name. The factory creates the plugin and
                // runs Initialize on it before handing it out.
                _exportPluginsFactory.RegisterExportPlugin<WrappingExportPlugin>(configuration.Name, plugin => plugin.Initialize(configuration));
            }
        }
    }
}
