/*
 * Hands the command for adjusting server configuration files, together with the injected logger,
 * straight to ServerConfigurationFileOperations. The returned task is that operation's own task,
 * and this handler starts no worker task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class AdjustServerConfigurationFilesCommandHandler : IAsyncCommandHandler<AdjustServerConfigurationFilesCommand>
    {
        private readonly ILogger _logger;

        public AdjustServerConfigurationFilesCommandHandler([InjectLogger(LoggerType.Persistent)] ILogger logger)
        {
            // A null logger fails construction at once, instead of failing later inside the file
            // operations.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(AdjustServerConfigurationFilesCommand command, CancellationToken cancellationToken)
        {
            return ServerConfigurationFileOperations.CreateOrUpdateConfigurationFilesAsync(_logger, command, cancellationToken);
        }
    }
}
