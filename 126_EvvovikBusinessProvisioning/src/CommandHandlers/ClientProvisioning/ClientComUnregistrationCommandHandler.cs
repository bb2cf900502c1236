/*
 * Handles a client COM unregistration command by running the unregistration batch on a task-pool
 * task. Any exception from the batch faults the returned task and does not escape HandleAsync.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class ClientComUnregistrationCommandHandler : IAsyncCommandHandler<ClientComUnregistrationCommand>
    {
        public Task HandleAsync(ClientComUnregistrationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
                ComUnregistrationOperations.ExecuteUnregistrationBatch(command, cancellationToken), cancellationToken);
        }
    }
}
