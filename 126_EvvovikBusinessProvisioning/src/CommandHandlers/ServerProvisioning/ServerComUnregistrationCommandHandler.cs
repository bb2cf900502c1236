/*
 * Passes the command and its token to ComUnregistrationOperations.ExecuteUnregistrationBatch
 * inside a task started by StartNew. Any exception from the batch faults the returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class ServerComUnregistrationCommandHandler : IAsyncCommandHandler<ServerComUnregistrationCommand>
    {
        public Task HandleAsync(ServerComUnregistrationCommand command, CancellationToken cancellationToken)
        {
            // A token cancelled before the task starts cancels the task, and no unregistration
            // runs.
            return Task.Factory.StartNew(() =>
            {
                ComUnregistrationOperations.ExecuteUnregistrationBatch(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
