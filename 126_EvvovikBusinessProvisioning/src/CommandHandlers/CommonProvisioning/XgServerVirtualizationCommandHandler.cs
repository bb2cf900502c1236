/*
 * Runs XgVirtualizationOperations.Execute for the server virtualization command on a worker task.
 * A token cancelled before the task starts skips the work, and errors from the operation fault the
 * returned task.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.CommonProvisioning
{
    public class XgServerVirtualizationCommandHandler : IAsyncCommandHandler<XgServerVirtualizationCommand>
    {
        public Task HandleAsync(XgServerVirtualizationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                XgVirtualizationOperations.Execute(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
