/*
 * Marks a migration as running in the provisioning configuration, unless one is already started
 * and pending. The command's SetIsMigrationRestart callback tells the caller which case applied.
 * The debug message is logged synchronously before the background task starts. The pending check
 * and the save both run inside the task.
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
	public class PersistMigrationStatusStartedCommandHandler : IAsyncCommandHandler<PersistMigrationStatusStartedCommand>
	{
		private readonly ILogger _logger;

		public PersistMigrationStatusStartedCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			PersistMigrationStatusStartedCommand command,
			CancellationToken cancellationToken)
		{
			// If it was started and is pending this is a restart
			_logger.Debug("Migration started");

			return Task.Factory.StartNew(() => InternalPersistMigrationStatus(command.DatabaseDescriptor, command.SetIsMigrationRestart, cancellationToken), cancellationToken);
		}

		private void InternalPersistMigrationStatus(
			DatabaseDescriptor databaseDescriptor,
			Action<bool> setIsMigrationRestart,
			CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var configRepo = new ProvisioningConfigurationRepository(databaseDescriptor);
			// Example: if an earlier run is still pending, the restart flag is set to true and the
			// method returns without saving, so the stored status is left as it was.
			if (configRepo.MigrationAlreadyStartedAndPending())
			{
				setIsMigrationRestart(true);
				return;
			}

			// The callback is called with no null check on either path. The false flag is reported
			// before the save, so the caller already sees false even when SaveMigrationStatus then
			// throws.
			setIsMigrationRestart(false);

			try
			{
				configRepo.SaveMigrationStatus(MigrationStatus.MigrationRunning);
			}
			catch (Exception ex)
			{
				_logger.Error("PersistMigrationStatusStartedCommand failed", ex);
				throw;
			}
		}
	}
}
