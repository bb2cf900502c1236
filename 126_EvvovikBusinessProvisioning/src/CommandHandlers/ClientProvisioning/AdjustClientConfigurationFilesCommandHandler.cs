/*
 * Hands the command for adjusting client configuration files, together with the injected logger,
 * straight to ClientConfigurationFileOperations. The returned task is that operation's own task,
 * and this handler starts no worker task.
 */
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class AdjustClientConfigurationFilesCommandHandler : IAsyncCommandHandler<AdjustClientConfigurationFilesCommand>
    {
        private readonly ILogger _logger;

        public AdjustClientConfigurationFilesCommandHandler([InjectLogger(LoggerType.Persistent)]ILogger logger)
        {
            // A null logger fails construction at once, instead of failing later inside the file
            // operations.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(AdjustClientConfigurationFilesCommand command, CancellationToken cancellationToken)
        {
            return ClientConfigurationFileOperations.CreateOrUpdateConfigurationFilesAsync(_logger, command, cancellationToken);
        }
    }
}
