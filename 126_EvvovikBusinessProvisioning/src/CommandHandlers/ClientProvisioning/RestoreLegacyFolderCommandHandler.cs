/*
 * Restores a legacy folder on a task-pool task, then logs at info level each message the restore
 * operation returned.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class RestoreLegacyFolderCommandHandler : IAsyncCommandHandler<RestoreLegacyFolderCommand>
    {
        private readonly ILogger _logger;

        public RestoreLegacyFolderCommandHandler(
            [InjectLogger(LoggerType.Provisioning)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(RestoreLegacyFolderCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // Messages come back through an out parameter. If the restore throws, nothing is
                // logged and the returned task faults.
                RestoreLegacyFolderOperations.RestoreLegacyFolder(command, out var loggingInfos, cancellationToken);

                loggingInfos.ForEach(info => { _logger.Info(info); });
            }, cancellationToken);
        }
    }
}
