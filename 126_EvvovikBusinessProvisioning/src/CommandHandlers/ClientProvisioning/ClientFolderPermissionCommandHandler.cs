/*
 * Sets up file and folder permissions for a client on a task-pool task, then writes any errors and
 * warnings that the permission operation reports to the provisioning logger.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class ClientFolderPermissionCommandHandler : IAsyncCommandHandler<ClientFolderPermissionCommand>
    {
        private readonly ILogger _logger;

        public ClientFolderPermissionCommandHandler(
            [InjectLogger(LoggerType.Provisioning)] ILogger logger)
        {
            // A logger is required, because every call writes the operation's results to it.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(ClientFolderPermissionCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // Errors and warnings come back through out parameters rather than exceptions, so
                // the task can still complete successfully after problems have been reported.
                FileAndFolderPermissionOperations.CheckSetFileAndFolderPermission(command, out var warnings,
                    out var errors, cancellationToken);

                // Errors are logged before warnings.
                _logger.LogErrors(errors);
                _logger.LogWarnings(warnings);
            }, cancellationToken);
        }
    }
}
