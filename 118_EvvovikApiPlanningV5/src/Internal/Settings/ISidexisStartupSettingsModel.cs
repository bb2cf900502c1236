/*
 * Declares an asynchronous contract for loading and saving a SidexisStartupConfiguration, leaving
 * where it is stored to implementers.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;
using System.Threading.Tasks;

namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    public interface ISidexisStartupSettingsModel
    {
        Task<SidexisStartupConfiguration> Load();

        Task Save(SidexisStartupConfiguration configuration);
    }
}
