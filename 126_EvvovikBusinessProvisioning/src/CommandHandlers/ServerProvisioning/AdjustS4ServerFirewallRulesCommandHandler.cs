/*
 * Applies the firewall-rule adjustment for an S4 server command on a background task, then sends
 * the operation's info and warning messages to the provisioning logger.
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
	public class AdjustS4ServerFirewallRulesCommandHandler : IAsyncCommandHandler<AdjustS4ServerFirewallRulesCommand>
	{
		private readonly ILogger _logger;

		public AdjustS4ServerFirewallRulesCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			AdjustS4ServerFirewallRulesCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				// Both message collections arrive through out parameters and are logged only after
				// the operation returns. If it throws, nothing is logged and the returned task
				// faults.
				FirewallRulesOperations.AdjustFirewallRules(command, out var infos, out var warnings, cancellationToken);
				_logger.LogInfos(infos);
				_logger.LogWarnings(warnings);
			}, cancellationToken);
		}
	}
}
