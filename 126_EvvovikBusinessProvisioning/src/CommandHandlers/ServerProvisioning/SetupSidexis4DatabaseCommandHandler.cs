/*
 * Runs SetupDatabaseOperations.SetupDatabaseAsync for the command and logs each SQL account that
 * was changed. Results marked NoModification are skipped, and each remaining result produces one
 * info line with the user name and the modification type. HandleAsync returns the private method's
 * task directly.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class SetupSidexis4DatabaseCommandHandler : IAsyncCommandHandler<SetupSidexis4DatabaseCommand>
    {
        private readonly ILogger _logger;
        public SetupSidexis4DatabaseCommandHandler([InjectLogger(LoggerType.Console)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(SetupSidexis4DatabaseCommand command, CancellationToken cancellationToken)
        {
            return DoSetupSidexis4DatabaseAsync(command, cancellationToken);
        }

        private async Task DoSetupSidexis4DatabaseAsync(SetupSidexis4DatabaseCommand command, CancellationToken cancellationToken)
        {
            var userModificationResults = await SetupDatabaseOperations.SetupDatabaseAsync(command, cancellationToken).ConfigureAwait(false);

            // Because of the NoModification filter, a run that changed no accounts logs nothing.
            // An exception from the setup propagates before any logging takes place.
            foreach (var mod in userModificationResults.Where(mod => mod.ModificationType != VelnoLin.Infrastructure.DatabaseManagement.SqlServer.SqlAccountModificationType.NoModification))
            {
                // Enum.GetName writes the member's name rather than its number; an undefined value
                // gives null, which prints as empty quotes. The database name in the message is
                // fixed text and is not taken from the command.
                _logger.Info($"Modified database SIDEXIS, user '{mod.UserName}' was '{Enum.GetName(typeof(VelnoLin.Infrastructure.DatabaseManagement.SqlServer.SqlAccountModificationType), mod.ModificationType)}'.");
            }
        }
    }
}
