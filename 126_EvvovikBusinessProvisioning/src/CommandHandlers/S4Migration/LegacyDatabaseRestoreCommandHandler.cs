/*
 * Restores a legacy database by running the restore operation with the whole command on a
 * background task. No logger is involved, so an exception only surfaces as a faulted task.
 */
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;

using Evvovik.Business.Provisioning.Commands.S4Migration;

namespace Evvovik.Business.Provisioning.CommandHandlers.S4Migration
{
	public class LegacyDatabaseRestoreCommandHandler : IAsyncCommandHandler<LegacyDatabaseRestoreCommand>
	{
		public Task HandleAsync(
			LegacyDatabaseRestoreCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() => LegacyDatabaseRestoreOperations.RestoreDatabase(command, cancellationToken), cancellationToken);
		}
	}
}
