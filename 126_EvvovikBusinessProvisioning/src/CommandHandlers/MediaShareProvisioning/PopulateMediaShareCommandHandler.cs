/*
 * Runs the media share population step for a PopulateMediaShareCommand away from the calling
 * thread. The handler holds only the injected logger, and each call builds a new
 * PopulateMediaShareOperations around that logger and passes it the command and token.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Operations;
using Evvovik.Business.Provisioning.Commands.MediaShareProvisioning;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.MediaShareProvisioning
{
    public class PopulateMediaShareCommandHandler : IAsyncCommandHandler<PopulateMediaShareCommand>
    {
        private readonly ILogger _logger;

        public PopulateMediaShareCommandHandler([InjectLogger(LoggerType.CommandHandler)] ILogger logger)
        {
            // A null logger fails construction with ArgumentNullException, so HandleAsync can rely
            // on it being set.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(PopulateMediaShareCommand command, CancellationToken cancellationToken)
        {
            // Passing the token to StartNew means an already-cancelled token yields a cancelled
            // task and the operation never runs; an exception thrown by the operation ends up in
            // the returned task rather than reaching the caller directly.
            return Task.Factory.StartNew(() =>
            {
                var operations = new PopulateMediaShareOperations(_logger);

                operations.PopulateMediaShare(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
