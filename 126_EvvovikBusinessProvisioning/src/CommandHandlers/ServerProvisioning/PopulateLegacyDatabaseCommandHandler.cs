/*
 * Runs a legacy database population script on a worker task through
 * PopulateLegacyDatabaseOperations. It writes an Info entry when the operation reports, through
 * its out flag, that the database was already populated.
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
    public class PopulateLegacyDatabaseCommandHandler : IAsyncCommandHandler<PopulateLegacyDatabaseCommand>
    {
        private readonly ILogger _logger;

        public PopulateLegacyDatabaseCommandHandler([InjectLogger(LoggerType.Persistent)] ILogger logger)
        {
            // A null logger fails construction before any script can run.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(PopulateLegacyDatabaseCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                PopulateLegacyDatabaseOperations.PopulateLegacyDatabase(command, out bool wasDatabasePopulated, cancellationToken);
                // When the flag is true, the log names the script as skipped; when it is false,
                // nothing is logged here.
                if (wasDatabasePopulated)
                {
                    _logger.Info($"Legacy database already populated. Skipping script '{command.ScriptFilePathAndName}'.");
                }
            }, cancellationToken);
        }
    }
}
