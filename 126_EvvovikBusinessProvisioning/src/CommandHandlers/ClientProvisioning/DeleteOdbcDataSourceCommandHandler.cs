/*
 * Removes an ODBC data source on a task-pool task, then writes each message the deletion returns
 * to the provisioning logger at info level.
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
    public class DeleteOdbcDataSourceCommandHandler : IAsyncCommandHandler<DeleteOdbcDataSourceCommand>
    {
        private readonly ILogger _logger;

        public DeleteOdbcDataSourceCommandHandler(
            [InjectLogger(LoggerType.Provisioning)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(DeleteOdbcDataSourceCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // Messages come back through an out parameter. If DeleteDataSource throws, none of
                // them are logged and the returned task faults.
                OdbcDatasourceOperations.DeleteDataSource(command, out var loggingInfos, cancellationToken);

                // Each entry is logged in the order the operation returned it.
                loggingInfos.ForEach(info => _logger.Info(info));
            }, cancellationToken);
        }
    }
}
