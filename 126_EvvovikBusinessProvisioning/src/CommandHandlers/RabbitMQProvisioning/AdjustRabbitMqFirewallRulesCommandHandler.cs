/*
 * Runs the firewall-rule adjustment for a RabbitMQ command on a task started with
 * Task.Factory.StartNew, then writes the informational and warning messages the operation reports
 * to the provisioning logger.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Business.Provisioning.Commands.RabbitMqProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.RabbitMQProvisioning
{
	public class AdjustRabbitMqFirewallRulesCommandHandler : IAsyncCommandHandler<AdjustRabbitMqFirewallRulesCommand>
	{
		private readonly ILogger _logger;

		public AdjustRabbitMqFirewallRulesCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			AdjustRabbitMqFirewallRulesCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				// The operation fills both message collections through out parameters. They are
				// logged only after it returns, so if it throws nothing is logged here and the
				// returned task faults.
				FirewallRulesOperations.AdjustFirewallRules(command, out var infos, out var warnings, cancellationToken);
				_logger.LogInfos(infos);
				_logger.LogWarnings(warnings);
			}, cancellationToken);
		}
	}
}
