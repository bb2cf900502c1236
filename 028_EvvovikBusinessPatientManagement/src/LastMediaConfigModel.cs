/*
 * Loads the global last-media configuration by delegating to the injected categorized
 * configuration service; the class keeps no other state and does not cache or alter the loaded
 * result.
 */
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement
{
    /// <inheritdoc />
    public class LastMediaConfigModel : ILastMediaConfigModel
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        /// <summary>
        /// C'tor.
        /// </summary>
        public LastMediaConfigModel(IOwsCategorizedConfiguration owsConfiguration)
        {
            _owsConfiguration = owsConfiguration;
        }

        /// <inheritdoc />
        public async Task<LastMediaConfiguration> LoadLastMediaConfigOptionsAsync()
        {
            // Awaits and returns the service's result unchanged, so any exception it throws
            // reaches the caller.
            return await _owsConfiguration.LoadGlobalConfigurationForAsync<LastMediaConfiguration>();
        }
    }
}
