/*
 * Deletes the SQL Server backup share described by the command on a background task. The token
 * goes only to StartNew, so it can stop the task before it starts but never reaches the delete
 * operation.
 */
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class DeleteSqlServerBackupShareCommandHandler : IAsyncCommandHandler<DeleteSqlServerBackupShareCommand>
	{
		public Task HandleAsync(
			DeleteSqlServerBackupShareCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() => SqlServerBackupShareOperations.DeleteSqlBackupShare(command), cancellationToken);
		}
	}
}
