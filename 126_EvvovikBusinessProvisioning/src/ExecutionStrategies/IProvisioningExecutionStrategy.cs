/*
 * One strategy for carrying out provisioning, which returns a service Response asynchronously.
 */
using VelnoLin.Services.Core;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.ExecutionStrategies
{
    public interface IProvisioningExecutionStrategy
    {
        Task<Response> ExecuteProvisioning();
    }
}
