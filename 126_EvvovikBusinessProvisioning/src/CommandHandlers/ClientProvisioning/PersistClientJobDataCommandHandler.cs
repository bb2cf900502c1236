/*
 * Saves the client provisioning job data on a task-pool task. Any failure to save faults the
 * returned task.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class PersistClientJobDataCommandHandler : IAsyncCommandHandler<PersistClientJobDataCommand>
    {
        public Task HandleAsync(PersistClientJobDataCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
                PersistJobDataOperations.SaveProvisioningJob(command, cancellationToken), cancellationToken);
        }
    }
}
