/*
 * Creates the Windows task for SQL Server backup through WindowsTaskOperations.CreateWindowsTask
 * on a worker task. The token goes both to StartNew, so a token already cancelled skips the work,
 * and to the operation itself.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class CreateSqlServerBackupWindowsTaskCommandHandler : IAsyncCommandHandler<CreateSqlServerBackupWindowsTaskCommand>
    {
        public Task HandleAsync(CreateSqlServerBackupWindowsTaskCommand windowsTaskCommand, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                WindowsTaskOperations.CreateWindowsTask(windowsTaskCommand, cancellationToken);

            }, cancellationToken);
        }
    }
}
