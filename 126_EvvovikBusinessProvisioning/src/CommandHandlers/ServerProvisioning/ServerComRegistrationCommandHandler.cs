/*
 * Registers COM components on a task started by StartNew. ComRegistrationOperations runs the
 * registration batch and then grants the COM privileges, both with the command and token.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class ServerComRegistrationCommandHandler : IAsyncCommandHandler<ServerComRegistrationCommand>
    {
        public Task HandleAsync(ServerComRegistrationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // The order matters: if the batch throws, no privileges are granted and the task
                // faults.
                ComRegistrationOperations.ExecuteRegistrationBatch(command, cancellationToken);
                ComRegistrationOperations.GrantComPrivileges(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
