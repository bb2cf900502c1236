/*
 * Passes the delete-cleanup-task command and its token to WindowsTaskOperations.DeleteWindowsTask
 * inside a task started by Task.Factory.StartNew. The returned task faults or cancels along with
 * that call.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class DeleteDbCleanupWindowsTaskCommandHandler : IAsyncCommandHandler<DeleteDbCleanupWindowsTaskCommand>
    {
        public Task HandleAsync(DeleteDbCleanupWindowsTaskCommand windowsTaskCommand, CancellationToken cancellationToken)
        {
            // Giving the token to StartNew as well means a token cancelled before the task starts
            // cancels the task without deleting anything.
            return Task.Factory.StartNew(() =>
            {
                WindowsTaskOperations.DeleteWindowsTask(windowsTaskCommand, cancellationToken);
            }, cancellationToken);
        }
    }
}
