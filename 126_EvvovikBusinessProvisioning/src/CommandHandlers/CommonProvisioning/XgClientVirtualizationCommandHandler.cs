/*
 * Runs XgVirtualizationOperations.Execute for the client virtualization command on a worker task.
 * A token cancelled before the task starts skips the work, and errors from the operation fault the
 * returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

namespace Evvovik.Business.Provisioning.CommandHandlers.CommonProvisioning
{
    public class XgClientVirtualizationCommandHandler : IAsyncCommandHandler<XgClientVirtualizationCommand>
    {
        public Task HandleAsync(XgClientVirtualizationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                XgVirtualizationOperations.Execute(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
