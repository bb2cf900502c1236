/*
 * Deletes a client's stored provisioning job data on a task-pool task, using an operations object
 * that is given the injected provisioning logger.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Operations;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class DeleteClientJobDataCommandHandler : IAsyncCommandHandler<DeleteClientJobDataCommand>
    {
        private readonly ILogger _logger;

        public DeleteClientJobDataCommandHandler(
            [InjectLogger(LoggerType.Provisioning)] ILogger logger)
        {
            // A logger is required, because it is passed on to every operations object this
            // handler creates.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(DeleteClientJobDataCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // A new operations object is created for each command, so nothing is shared
                // between calls apart from the logger.
                var operation = new DeleteProvisioningJobDataOperations(_logger);
                operation.Delete(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
