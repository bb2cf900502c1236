using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;

namespace VelnoLin.Business.PatientManagement.Contracts.Configuration
{
    /// <summary>
    /// Reads the HIPAA privacy settings in force.
    /// </summary>
    public interface IHipaaConfigurationGateway
    {
        HipaaConfiguration GetHipaaConfiguration();

        Task<HipaaConfiguration> GetHipaaConfigurationAsync(CancellationToken cancellationToken = default);
    }
}
