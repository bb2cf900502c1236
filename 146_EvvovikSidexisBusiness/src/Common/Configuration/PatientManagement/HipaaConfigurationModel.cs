using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace Evvovik.Sidexis.Business.Common.Configuration.PatientManagement
{
    /// <summary>
    /// Writes the HIPAA privacy settings into the global (all stations) configuration.
    /// </summary>
    public class HipaaConfigurationModel : IHipaaConfigurationWriter
    {
        private readonly IOwsCategorizedConfiguration _configuration;

        public HipaaConfigurationModel(IOwsCategorizedConfiguration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Takes the flags of <paramref name="hipaaConfigData"/> over into the stored configuration and stores it;
        /// settings the data does not carry (birth place) keep their stored value.
        /// </summary>
        public void SaveHipaaConfiguration(HipaaConfigData hipaaConfigData)
        {
            if (hipaaConfigData == null)
            {
                throw new ArgumentNullException(nameof(hipaaConfigData));
            }

            var configuration = _configuration.LoadGlobalConfigurationFor<HipaaConfiguration>() ?? new HipaaConfiguration();
            configuration.ShowCardId = hipaaConfigData.ShowCardId;
            configuration.ShowLastName = hipaaConfigData.ShowLastName;
            configuration.ShowFirstName = hipaaConfigData.ShowFirstName;
            configuration.ShowBirthDate = hipaaConfigData.ShowBirthdate;
            configuration.ShowPatientImage = hipaaConfigData.ShowPatientImage;
            configuration.UseOnPatientDetails = hipaaConfigData.UseOnPatientDetails;
            configuration.UseOnPatientTables = hipaaConfigData.UseOnPatientTables;
            configuration.UseOnPatientDisplay = hipaaConfigData.UseOnPatientDisplay;

            _configuration.StoreGlobalConfigurationFor(configuration);
        }
    }
}
