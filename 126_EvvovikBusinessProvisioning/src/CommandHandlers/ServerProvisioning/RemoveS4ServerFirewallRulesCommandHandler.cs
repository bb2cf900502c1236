/*
 * Removes the firewall rules named in the command on a task started by StartNew and logs the
 * outcome. FirewallRulesOperations.RemoveFirewallRules reports, through two out parameters, which
 * rules it removed and which did not exist. The handler logs the removed rules as info and the
 * missing ones as warnings, using the console logger injected at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class RemoveS4ServerFirewallRulesCommandHandler : IAsyncCommandHandler<RemoveS4ServerFirewallRulesCommand>
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The InjectLogger attribute requests the console logger. A null logger fails construction
        /// at once rather than when a command is handled.
        /// </summary>
        public RemoveS4ServerFirewallRulesCommandHandler([InjectLogger(LoggerType.Console)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(RemoveS4ServerFirewallRulesCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
                {
                    FirewallRulesOperations.RemoveFirewallRules(
                        command.FirewallRuleNames,
                        out var removedRules,
                        out var inexistentRules,
                        cancellationToken);

                    // The handler throws nothing for rules that were already absent; they only
                    // reach LogWarnings, so removing already-removed rules still completes the
                    // task.
                    _logger.LogInfos(removedRules);
                    _logger.LogWarnings(inexistentRules);
                }, cancellationToken);
        }
    }
}
