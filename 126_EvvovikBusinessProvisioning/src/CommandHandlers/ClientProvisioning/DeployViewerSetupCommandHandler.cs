/*
 * Deploys the viewer setup on a task-pool task and passes the info messages the deployment
 * collects to the provisioning logger. Logging happens only after the deployment returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class DeployViewerSetupCommandHandler : IAsyncCommandHandler<DeployViewerSetupCommand>
    {
        private readonly ILogger _logger;

        public DeployViewerSetupCommandHandler(
            [InjectLogger(LoggerType.Provisioning)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(DeployViewerSetupCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // Infos come back through an out parameter. An exception here skips the logging
                // and faults the returned task.
                DeployViewerSetupOperations.DeployViewerSetup(command, out var infos, cancellationToken);

                _logger.LogInfos(infos);
            }, cancellationToken);
        }
    }
}
