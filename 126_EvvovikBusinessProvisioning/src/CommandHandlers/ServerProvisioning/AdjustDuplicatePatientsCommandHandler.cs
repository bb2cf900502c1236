/*
 * Runs an automatic repair of duplicate patient records against a database and writes the repair's
 * output lines to a log file, which may be on a network share, using the supplied impersonation
 * credentials. HandleAsync queues the async worker with Task.Run. The worker creates the log file,
 * awaits the repair, and then writes the results. Any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.ShareManagement;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
	public class AdjustDuplicatePatientsCommandHandler : IAsyncCommandHandler<AdjustDuplicatePatientsCommand>
	{
		private readonly ILogger _logger;

		public AdjustDuplicatePatientsCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			AdjustDuplicatePatientsCommand command,
			CancellationToken cancellationToken)
		{
			// Task.Run unwraps the inner task, so the returned task completes only when the async
			// repair has finished, not when it merely starts.
			return Task.Run(async () => await DoAdjustDuplicatePatientsAsync(
				command.PatientAutoRepairScriptFolder,
				command.DatabaseDescriptor,
				command.ImpersonationUserCredentials,
				command.PatientAutoRepairLogFileFullName,
				cancellationToken), cancellationToken);
		}

		private async Task DoAdjustDuplicatePatientsAsync(
			string sqlRepairScriptFolder,
			DatabaseDescriptor databaseDescriptor,
			VelnoLin.Infrastructure.Core.Credentials.UserCredentials impersonationUserCredentials,
			string logFileFullName,
			CancellationToken cancellationToken)
		{
			try
			{
				var locationName = LocationNameFactory.CreateValidLocationName(logFileFullName, false);
				// Remote share access is requested only when the parsed location is not on the
				// local host.
				var netShareIoOperations = new NetworkShareIoOperations(_logger, impersonationUserCredentials, !locationName.IsOnLocalHost);
				netShareIoOperations.CreateFile(locationName);

				var autoRepairDuplicatePatients = new DuplicatePatientsAutoRepair(_logger, sqlRepairScriptFolder, impersonationUserCredentials);

				IEnumerable<string> autoRepairResult = await autoRepairDuplicatePatients.FixDuplicatePatientsAsync(databaseDescriptor, cancellationToken)
					.ConfigureAwait(false);

				// The lines are written in UTF-8 to the original path string, not to the parsed
				// location name used when the file was created.
				netShareIoOperations.WriteAllLinesToFile(logFileFullName,  autoRepairResult, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				throw;
			}
		}
	}
}
