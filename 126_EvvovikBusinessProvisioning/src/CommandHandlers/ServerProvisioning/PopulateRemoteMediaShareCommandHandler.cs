/*
 * Fills a remote media share for a server provisioning command by running the media-share
 * population operation on a background task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
	public class PopulateRemoteMediaShareCommandHandler : IAsyncCommandHandler<PopulateRemoteMediaShareCommand>
	{
		private readonly ILogger _logger;

		public PopulateRemoteMediaShareCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			PopulateRemoteMediaShareCommand command,
			CancellationToken cancellationToken)
		{
			// A new operations object is created for each command and given the handler's logger.
			// The command and the token are passed through unchanged.
			return Task.Factory.StartNew(
				() => new PopulateMediaShareOperations(_logger).PopulateMediaShare(command, cancellationToken), cancellationToken);
		}
	}
}
