/*
 * Saves the migration status carried by a command into the provisioning configuration of the
 * database the command describes. The work runs on a background task, and failures are logged and
 * rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

using Evvovik.Business.Provisioning.Commands.S4Migration;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.S4Migration
{
	public class PersistMigrationStatusCommandHandler : IAsyncCommandHandler<PersistMigrationStatusCommand>
	{
		private readonly ILogger _logger;

		public PersistMigrationStatusCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			PersistMigrationStatusCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(
				() => InternalPersistMigrationStatus(command.DatabaseDescriptor, command.MigrationStatus, cancellationToken), cancellationToken);
		}

		private void InternalPersistMigrationStatus(DatabaseDescriptor databaseDescriptor, MigrationStatus migrationStatus, CancellationToken cancellationToken)
		{
			// StartNew checks the token only before the task begins, so it is checked again inside
			// the task. A cancellation here throws OperationCanceledException outside the try
			// block, so it is not logged.
			cancellationToken.ThrowIfCancellationRequested();
			try
			{
				// A new repository is built from the descriptor on each call, so no repository
				// state carries over between commands.
				var configRepo = new ProvisioningConfigurationRepository(databaseDescriptor);
				configRepo.SaveMigrationStatus(migrationStatus);
			}
			catch (Exception ex)
			{
				_logger.Error("Unable to persist migration status.", ex);
				throw;
			}
		}
	}
}
