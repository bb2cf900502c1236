/*
 * Passes the create-cleanup-task command and its token to WindowsTaskOperations.CreateWindowsTask
 * inside a task started by Task.Factory.StartNew. The returned task faults if that call throws,
 * and is cancelled if it is cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class CreateDbCleanupWindowsTaskCommandHandler : IAsyncCommandHandler<CreateDbCleanupWindowsTaskCommand>
    {
        public Task HandleAsync(CreateDbCleanupWindowsTaskCommand windowsTaskCommand, CancellationToken cancellationToken)
        {
            // StartNew also gets the token. If the token is cancelled before the task starts, the
            // task is cancelled and CreateWindowsTask never runs.
            return Task.Factory.StartNew(() => { WindowsTaskOperations.CreateWindowsTask(windowsTaskCommand, cancellationToken); }, cancellationToken);
        }
    }
}
