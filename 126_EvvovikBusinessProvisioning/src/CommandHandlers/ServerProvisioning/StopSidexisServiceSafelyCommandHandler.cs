/*
 * Stops the Windows service named in the command on a task started by StartNew, but only if that
 * service exists. A missing service means there is nothing to do, and the task completes normally.
 * Otherwise the handler logs and calls WindowsServiceRuntimeOperations.StopWindowsService with the
 * command's timeout in seconds and the token.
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
    public class StopSidexisServiceSafelyCommandHandler : IAsyncCommandHandler<StopSidexisServiceSafelyCommand>
    {
        private readonly ILogger _logger;
        public StopSidexisServiceSafelyCommandHandler([InjectLogger(LoggerType.Console)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(StopSidexisServiceSafelyCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                InternalStopSidexisRestServiceSafely(command, cancellationToken);
            }, cancellationToken);
        }

        private void InternalStopSidexisRestServiceSafely(StopSidexisServiceSafelyCommand command, CancellationToken cancellationToken)
        {
            // Checking for the service first lets a system without it pass this step without an
            // error or a log line.
            if (!WindowsServiceRuntimeOperations.DoesWindowsServiceExist(command.ServiceName))
            {
                return;
            }

            // The log text is fixed and does not include command.ServiceName.
            _logger.Info("Stopping existing Sidexis4 service.");
            // What happens when the service does not stop within the timeout is decided inside
            // StopWindowsService. No token check runs here before the call.
            WindowsServiceRuntimeOperations.StopWindowsService(command.ServiceName, command.StopTimeOutInSeconds, cancellationToken);
        }
    }
}
