/*
 * Hands a RabbitMQ server configuration command to the shared configuration operation on a
 * background task, and passes the logger along so the operation does its own logging.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.RabbitMQProvisioning
{
	public class RabbitMqServerConfigurationCommandHandler : IAsyncCommandHandler<RabbitMqServerConfigurationCommand>
	{
		private readonly ILogger _logger;

		public RabbitMqServerConfigurationCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			RabbitMqServerConfigurationCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				// No messages come back from this call. The logger and the token go straight
				// through, and any exception faults the returned task.
				RabbitMQServerConfigurationOperations.ConfigureRabbitMqServer(command, cancellationToken, _logger);
			}, cancellationToken);
		}
	}
}
