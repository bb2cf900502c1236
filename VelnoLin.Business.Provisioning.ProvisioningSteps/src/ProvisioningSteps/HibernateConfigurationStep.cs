using System.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    /// <summary>
    /// Writes the connection string of the request's database into its NHibernate configuration file.
    /// </summary>
    public class HibernateConfigurationStep : ActionStep<HibernateConfigurationRequest>
    {
        protected override IResponse Execute(HibernateConfigurationRequest request)
        {
            HibernateConfigurationOperations.WriteConnectionString(request, CancellationToken.None);
            return StepResponses.Succeeded(new[] { $"Connection string written to '{request.ConfigFile}'." });
        }
    }
}
