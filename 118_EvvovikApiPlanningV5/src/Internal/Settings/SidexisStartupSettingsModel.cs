/*
 * Exposes the synchronous startup configuration provider through an asynchronous interface by
 * running each load and save on the thread pool with Task.Run.
 */
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;

namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    public class SidexisStartupSettingsModel : ISidexisStartupSettingsModel
    {
        private ISidexisStartupConfigurationProvider _configurationProvider;

        public SidexisStartupSettingsModel(ISidexisStartupConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
        }

        public Task<SidexisStartupConfiguration> Load()
        {
            // Any exception thrown by the provider does not surface from this call. It is captured
            // in the returned task and appears when that task is awaited.
            return Task.Run(() => _configurationProvider.LoadConfiguration());
        }

        public Task Save(SidexisStartupConfiguration configuration)
        {
            return Task.Run(() => _configurationProvider.SaveConfiguration(configuration));
        }
    }
}
