/*
 * Loads and stores the directory monitoring configuration as station-specific settings through the
 * categorized configuration service. Nothing is cached, so each LoadConfiguration call reads the
 * stored configuration again.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    public class DirectoryMonitoringConfigurationProvider
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;

        public DirectoryMonitoringConfigurationProvider(IOwsCategorizedConfiguration owsConfiguration)
        {
            _owsConfiguration = owsConfiguration;
        }

        public DirectoryMonitoringConfiguration LoadConfiguration()
        {
            return _owsConfiguration.LoadStationSpecificConfigurationFor<DirectoryMonitoringConfiguration>();
        }

        public void SaveConfiguration(DirectoryMonitoringConfiguration configuration)
        {
            _owsConfiguration.StoreStationSpecificConfigurationFor(configuration);
        }
    }
}
