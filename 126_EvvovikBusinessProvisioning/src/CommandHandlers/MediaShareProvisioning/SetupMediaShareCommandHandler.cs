/*
 * Runs the media share setup step on the thread pool and logs what it reports. HandleAsync creates
 * SetupMediaShareOperations over the injected IMediaShareSetupService, awaits the collection of
 * hints it returns and hands them to LogHints, which picks a log level from each hint's category.
 * The logger and the service are both required at construction and are reused by every call.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Core;
using Evvovik.Business.Provisioning.Commands.MediaShareProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.MediaShareProvisioning
{
    public class SetupMediaShareCommandHandler : IAsyncCommandHandler<SetupMediaShareCommand>
    {
        private readonly ILogger _logger;

        private readonly IMediaShareSetupService _mediaShareSetupService;

        public SetupMediaShareCommandHandler([InjectLogger(LoggerType.CommandHandler)] ILogger logger, IMediaShareSetupService mediaShareSetupService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _mediaShareSetupService = mediaShareSetupService ?? throw new ArgumentNullException(nameof(mediaShareSetupService));
        }

        public Task HandleAsync(SetupMediaShareCommand command, CancellationToken cancellationToken)
        {
            // Task.Run with an async lambda returns a task that finishes only after both the setup
            // and the hint logging have finished; if the token is already cancelled, nothing runs.
            return Task.Run(async () =>
            {
                var operations = new SetupMediaShareOperations(_mediaShareSetupService);

                ICollection<Hint> hints = await operations.SetupMediaShareAsync(command, cancellationToken).ConfigureAwait(false);

                LogHints(hints);
            }, cancellationToken);
        }

        /// <summary>
        /// Info hints go to Info and Warning hints go to Warn, while every other category value
        /// falls to the default branch and is logged as an error; an empty collection logs nothing.
        /// </summary>
        private void LogHints(IEnumerable<Hint> hints)
        {
            foreach (var hint in hints)
            {
                switch (hint.Category)
                {
                    case HintCategory.Info:
                        _logger.Info(hint.Message);
                        break;
                    case HintCategory.Warning:
                        _logger.Warn(hint.Message);
                        break;
                    default:
                        _logger.Error(hint.Message);
                        break;
                }
            }
        }
    }
}
