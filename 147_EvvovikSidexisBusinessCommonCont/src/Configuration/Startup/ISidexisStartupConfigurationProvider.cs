/*
 * Contract to load and save a SidexisStartupConfiguration as a whole.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup
{
    public interface ISidexisStartupConfigurationProvider
    {
        SidexisStartupConfiguration LoadConfiguration();
        void SaveConfiguration(SidexisStartupConfiguration configuration);
    }
}
