/*
 * Persists HIPAA display settings supplied as a HipaaConfigData flag set.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement
{
    public interface IHipaaConfigurationWriter
    {
        void SaveHipaaConfiguration(HipaaConfigData hipaaConfigData);
    }
}
