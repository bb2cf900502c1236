/*
 * Handles a client COM registration command by running the registration batch on a task-pool task
 * and returning that task, so the caller can await it.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class ClientComRegistrationCommandHandler : IAsyncCommandHandler<ClientComRegistrationCommand>
    {
        public Task HandleAsync(ClientComRegistrationCommand command, CancellationToken cancellationToken)
        {
            // The token given to StartNew only prevents a task that has not yet started; once the
            // batch runs, stopping it is up to the batch, which receives the same token.
            return Task.Factory.StartNew(() => ComRegistrationOperations.ExecuteRegistrationBatch(command, cancellationToken), cancellationToken);
        }
    }
}
