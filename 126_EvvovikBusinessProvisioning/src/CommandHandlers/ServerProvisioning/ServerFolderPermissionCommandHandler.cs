/*
 * Checks and sets file and folder permissions for a server provisioning command on a background
 * task, then logs the messages the operation reports.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
	public class ServerFolderPermissionCommandHandler : IAsyncCommandHandler<ServerFolderPermissionCommand>
	{
		private readonly ILogger _logger;

		public ServerFolderPermissionCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			ServerFolderPermissionCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				FileAndFolderPermissionOperations.CheckSetFileAndFolderPermission(command, out var infos, out var errones, cancellationToken);
				_logger.LogErrors(errones);
				// Error messages are logged first. The remaining messages are then logged at
				// warning level, not at info level as in the firewall handlers.
				_logger.LogWarnings(infos);
			}, cancellationToken);
		}
	}
}
