/*
 * Removes the SQL Server firewall rules listed in the command on a background task, then logs the
 * info and warning messages the removal reports.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Business.Provisioning.Commands.SqlServerOnlyProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Installation.Common.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.SqlServerOnlyProvisioning
{
	public class RemoveSqlServerFirewallRulesCommandHandler : IAsyncCommandHandler<RemoveSqlServerFirewallRulesCommand>
	{
		private readonly ILogger _logger;

		public RemoveSqlServerFirewallRulesCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			RemoveSqlServerFirewallRulesCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				// Only FirewallRuleNames is handed to the operation. Because the token also goes
				// to StartNew, a token cancelled beforehand stops the task from running.
				FirewallRulesOperations.RemoveFirewallRules(command.FirewallRuleNames, out var infos, out var warnings, cancellationToken);
				_logger.LogInfos(infos);
				_logger.LogWarnings(warnings);
			}, cancellationToken);
		}
	}
}
