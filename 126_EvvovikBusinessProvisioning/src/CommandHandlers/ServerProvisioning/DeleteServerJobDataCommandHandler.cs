/*
 * Deletes stored server provisioning job data. It builds a DeleteProvisioningJobDataOperations
 * around the injected logger and calls Delete on a worker task, and errors fault the returned
 * task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Operations;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class DeleteServerJobDataCommandHandler : IAsyncCommandHandler<DeleteServerJobDataCommand>
    {
        private readonly ILogger _logger;

        public DeleteServerJobDataCommandHandler([InjectLogger(LoggerType.Persistent)] ILogger logger)
        {
            // A null logger is rejected at construction, before any job data can be touched.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(DeleteServerJobDataCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // A fresh operations object is built for each command, so handled commands share
                // no state through this handler.
                var operations = new DeleteProvisioningJobDataOperations(_logger);
                operations.Delete(command, cancellationToken);
            }, cancellationToken);
        }
    }
}
