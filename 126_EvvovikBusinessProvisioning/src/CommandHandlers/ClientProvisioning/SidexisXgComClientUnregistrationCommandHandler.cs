/*
 * Handles the XG COM client unregistration command with the same unregistration batch as
 * ClientComUnregistrationCommandHandler, on a task-pool task.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class SidexisXgComClientUnregistrationCommandHandler : IAsyncCommandHandler<SidexisXgComClientUnregistrationCommand>
    {
        public Task HandleAsync(SidexisXgComClientUnregistrationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(
                () => ComUnregistrationOperations.ExecuteUnregistrationBatch(command, cancellationToken), cancellationToken);
        }
    }
}
