/*
 * Loads the global LastMediaConfiguration options through the injected categorized configuration
 * service. The model keeps no state other than that service reference.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.PatientManagement.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.PatientManagement.Model
{
    public class LastMediaConfigModel
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        public LastMediaConfigModel(IOwsCategorizedConfiguration owsConfiguration)
        {
            _owsConfiguration = owsConfiguration;
        }
        public async Task<LastMediaConfiguration> LoadLastMediaConfigOptionsAsync()
        {
            // A default token never signals cancellation, so callers cannot cancel this load.
            return await _owsConfiguration.LoadGlobalConfigurationForAsync<LastMediaConfiguration>(default(CancellationToken));
        }
    }
}
