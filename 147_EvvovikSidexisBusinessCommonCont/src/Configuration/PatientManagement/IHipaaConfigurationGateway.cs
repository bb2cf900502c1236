/*
 * Read access to the HIPAA configuration, offered as a blocking call and as a task-returning call
 * of the same result type.
 */
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement
{
    public interface IHipaaConfigurationGateway
    {
        HipaaConfiguration GetHipaaConfiguration();

        Task<HipaaConfiguration> GetHipaaConfigurationAsync();
    }
}
