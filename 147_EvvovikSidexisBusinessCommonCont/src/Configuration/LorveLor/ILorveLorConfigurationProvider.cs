/*
 * Contract for loading and saving two separate configuration objects, the general LorveLor
 * settings and the scan dialog settings, each through its own load/save pair.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LorveLor
{
    public interface ILorveLorConfigurationProvider
    {
        LorveLorConfiguration LoadLorveLorConfiguration();

        void SaveLorveLorConfiguration(LorveLorConfiguration configuration);

        LorveLorScanDialogConfiguration LoadLorveLorScanDialogConfiguration();

        void SaveLorveLorScanDialogConfiguration(LorveLorScanDialogConfiguration configuration);
    }
}
