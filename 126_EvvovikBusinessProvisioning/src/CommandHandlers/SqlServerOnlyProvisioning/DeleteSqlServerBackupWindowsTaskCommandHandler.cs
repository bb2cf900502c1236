/*
 * Deletes the Windows task described by the command by running the Windows task operation on a
 * background task. The cancellation token is passed both to the operation and to StartNew.
 */
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

using Evvovik.Business.Provisioning.Commands.ServerProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class DeleteSqlServerBackupWindowsTaskCommandHandler : IAsyncCommandHandler<DeleteSqlServerBackupWindowsTaskCommand>
	{
		public Task HandleAsync(
			DeleteSqlServerBackupWindowsTaskCommand windowsTaskCommand,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() => WindowsTaskOperations.DeleteWindowsTask(windowsTaskCommand, cancellationToken), cancellationToken);
		}
	}
}
