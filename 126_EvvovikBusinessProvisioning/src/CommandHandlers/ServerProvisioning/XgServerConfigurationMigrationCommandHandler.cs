/*
 * Migrates the server configuration on a worker task through
 * XgServerConfigurationMigrationOperations.DoMigration. Each warning the migration hands back
 * through its out parameter is logged at Warn level.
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
    public class XgServerConfigurationMigrationCommandHandler : IAsyncCommandHandler<XgServerConfigurationMigrationCommand>
    {
        private readonly ILogger _logger;

        public XgServerConfigurationMigrationCommandHandler([InjectLogger(LoggerType.Persistent)] ILogger logger)
        {
            // A null logger fails construction before any migration can run.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(XgServerConfigurationMigrationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                XgServerConfigurationMigrationOperations.DoMigration(command, out var warnings, cancellationToken);
                // The warnings are logged only after DoMigration returns. If it throws, none of
                // them are written and the exception faults the returned task.
                warnings.ForEach(warning => _logger.Warn(warning));
            }, cancellationToken);
        }
    }
}
