/*
 * Applies the firewall-rule adjustment for a SQL Server command on a background task and logs the
 * info and warning messages the operation hands back.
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
	public class AdjustSqlServerFirewallRulesCommandHandler : IAsyncCommandHandler<AdjustSqlServerFirewallRulesCommand>
	{
		private readonly ILogger _logger;

		public AdjustSqlServerFirewallRulesCommandHandler(
			[InjectLogger(LoggerType.Provisioning)] ILogger logger)
		{
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public Task HandleAsync(
			AdjustSqlServerFirewallRulesCommand command,
			CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() =>
			{
				// The operation returns its messages through out parameters, and they are logged
				// only once it has returned. An exception skips the logging and faults the
				// returned task.
				FirewallRulesOperations.AdjustFirewallRules(command, out var infos, out var warnings, cancellationToken);
				_logger.LogInfos(infos);
				_logger.LogWarnings(warnings);
			}, cancellationToken);
		}
	}
}
