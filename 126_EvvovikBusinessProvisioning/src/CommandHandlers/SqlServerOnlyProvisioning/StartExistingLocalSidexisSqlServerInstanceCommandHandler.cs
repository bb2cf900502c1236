/*
 * Starts the local SQL Server instance named SIDEXIS_SQL if it exists but is not running.
 * HandleAsync fixes the instance name and passes the command's timeout to a worker on a background
 * task. The worker checks existence, then running state, and calls StartSqlInstance only when both
 * checks allow it, logging which case applied.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement;

using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class StartExistingLocalSidexisSqlServerInstanceCommandHandler : IAsyncCommandHandler<StartExistingLocalSidexisSqlServerInstanceCommand>
	{
		private readonly ILogger _logger;

		public StartExistingLocalSidexisSqlServerInstanceCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(StartExistingLocalSidexisSqlServerInstanceCommand command, CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() => StartNotRunningExistingLocalSqlServerInstance(
				"SIDEXIS_SQL", command.StartTimeOutInSec, cancellationToken), cancellationToken);
		}

		private void StartNotRunningExistingLocalSqlServerInstance(string instanceName, int startTimeoutInSec, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			Assertion.NotNull(instanceName, nameof(instanceName));
			// The handler targets the instance on this machine, identified by
			// Environment.MachineName together with the instance name.
			var sqlInstanceHandler = new SqlServerLocalInstanceHandler(Environment.MachineName, instanceName);

			// Example: when the instance is absent, the method logs one info message and returns,
			// so the task completes successfully without starting anything.
			if (!sqlInstanceHandler.DoesInstanceExist())
			{
				_logger.Info("Sql Server instance must not be started, because the '" + instanceName + "'-instance does not exist locally.");
				return;
			}

			if (sqlInstanceHandler.IsSqlInstanceRunning())
			{
				_logger.Info("Sql Server instance must not be started, because the '" + instanceName + "'-instance is already running locally.");
				return;
			}

			_logger.Info("Sql Server instance MUST be started, because the locally existing '" + instanceName + "'-instance is actually NOT running.");

			// The timeout is passed in seconds as given by the command, together with the token.
			// The success message is logged only if this call returns without throwing.
			sqlInstanceHandler.StartSqlInstance(startTimeoutInSec, cancellationToken);
			_logger.Info("Sql Server instance '" + instanceName + "' was successfully started.");
		}
	}
}
