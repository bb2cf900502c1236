/*
 * Populates the server database by awaiting PopulateDatabaseOperations, then writes each
 * informational message it returns to the injected logger at Info level.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class PopulateDatabaseCommandHandler : IAsyncCommandHandler<PopulateDatabaseCommand>
    {
        private readonly ILogger _logger;

        public PopulateDatabaseCommandHandler([InjectLogger(LoggerType.Persistent)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(PopulateDatabaseCommand command, CancellationToken cancellationToken)
        {
            // No worker task is started here; the async method runs on the caller's thread until
            // its first await.
            return PopulateDatabaseAsync(command, cancellationToken);
        }

        private async Task PopulateDatabaseAsync(PopulateDatabaseCommand command, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the logging that follows run without going back to a
            // captured synchronization context.
            var infos = await PopulateDatabaseOperations.PopulateDatabaseAsync(command, cancellationToken).ConfigureAwait(false);
            // The messages are logged only after the whole operation has finished. If the
            // operation throws, none of them are written and the exception faults the returned
            // task.
            infos.ForEach(info => _logger.Info(info));
        }
    }
}
