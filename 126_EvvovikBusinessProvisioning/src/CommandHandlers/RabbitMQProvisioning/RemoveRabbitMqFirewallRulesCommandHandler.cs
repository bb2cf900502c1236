/*
 * Removes the firewall rules named in a RabbitMQ removal command on a background task, then logs
 * the info and warning messages the operation reports.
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
	public class RemoveRabbitMqFirewallRulesCommandHandler : IAsyncCommandHandler<RemoveRabbitMqFirewallRulesCommand>
	{
		private readonly ILogger _logger;

		public RemoveRabbitMqFirewallRulesCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			RemoveRabbitMqFirewallRulesCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				// Only the rule names are passed, not the whole command. The token goes both to
				// the operation and to StartNew, so a token that is already cancelled keeps the
				// task from starting at all.
				FirewallRulesOperations.RemoveFirewallRules(command.FirewallRuleNames, out var infos, out var warnings, cancellationToken);
				_logger.LogInfos(infos);
				_logger.LogWarnings(warnings);
			}, cancellationToken);
		}
	}
}
