/*
 * Passes the command and token to the create-or-replace backup share operation and runs it on a
 * background task. There is no logger here, so failures show only as a faulted task.
 */
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class CreateOrReplaceSqlServerBackupShareCommandHandler : IAsyncCommandHandler<CreateOrReplaceSqlServerBackupShareCommand>
	{
		public Task HandleAsync(
			CreateOrReplaceSqlServerBackupShareCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(
				() => SqlServerBackupShareOperations.CreateOrReplaceSqlBackupShare(command, cancellationToken),
				cancellationToken);
		}
	}
}
