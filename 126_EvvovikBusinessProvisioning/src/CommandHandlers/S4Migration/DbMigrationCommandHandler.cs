/*
 * Runs the database migration for a migration command on a background task and reports its
 * outcome. The migration operation returns a Response and a list of failed DTOs through out
 * parameters. LogMigrationStatus then logs the response hints and reports the resulting status
 * through the command's SetMigrationStatus callback. Any exception is logged and rethrown, so the
 * returned task faults.
 */
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Data.Dto.Base;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

using Evvovik.Business.Provisioning.Commands.S4Migration;
using Evvovik.Data.Migration.Operations;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.S4Migration
{
	public class DbMigrationCommandHandler : IAsyncCommandHandler<DbMigrationCommand>
	{
		private readonly ILogger _logger;
		private readonly ILoggerService _loggerService;

		public DbMigrationCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger,
			ILoggerService loggerService)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
			_loggerService = loggerService ?? throw new ArgumentNullException(nameof(loggerService));
		}

		public Task HandleAsync(
			DbMigrationCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				try
				{
					S4MigrationDBMigrationOperations.Execute(
						command,
						out Response response,
						out IList<DtoBase> failedDtos,
						_logger,
						_loggerService,
						cancellationToken);

					LogMigrationStatus(response, failedDtos, command.SetMigrationStatus);
				}
				catch (Exception ex)
				{
					// Every exception type takes this path. The bare throw rethrows it with its
					// original stack trace, so the caller sees the faulted task.
					_logger.Error("migration cancelled", ex);
					throw;
				}
			}, cancellationToken);
		}

		private void LogFailedDtos(IList<DtoBase> failedDtos)
		{
		}

		private void LogMigrationStatus(
			Response response,
			IList<DtoBase> failedDtos,
			Action<MigrationStatus> onSetMigrationStatus)
		{
			if (response.Succeeded)
			{
				_logger.Info("Migration succeeded");
				// Hints may be null. On success each hint message is logged at info level, while
				// on failure the same messages go out at error level.
				response.Hints?.ForEach(hint => _logger.Info(hint.Message));
				// The callback is optional: when SetMigrationStatus is null, the status is logged
				// but not reported.
				onSetMigrationStatus?.Invoke(MigrationStatus.MigrationSuccess);
			}
			else
			{
				_logger.Info("Migration failed");
				response.Hints?.ForEach(hint => _logger.Error(hint.Message));
				onSetMigrationStatus?.Invoke(MigrationStatus.MigrationFailed);
			}

			LogFailedDtos(failedDtos);
		}
	}
}
