/*
 * Asks the provisioning data service to unregister a legacy client station. The command is first
 * validated and converted into a request, and the remote call is made only after checking the
 * cancellation token. A response that reports failure is logged as a warning instead of thrown, so
 * the returned task still completes successfully.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Services.Core;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Commands.Validations;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class UnregisterLegacyClientStationCommandHandler : IAsyncCommandHandler<UnregisterLegacyClientStationCommand>
    {
        private readonly ILogger _logger;

        public UnregisterLegacyClientStationCommandHandler(
            [InjectLogger(LoggerType.Provisioning)]ILogger logger)
        {
            _logger = logger;
        }

        public Task HandleAsync(UnregisterLegacyClientStationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => DoUnregisterLegacyClientStation(command, cancellationToken), cancellationToken);
        }

        private void DoUnregisterLegacyClientStation(UnregisterLegacyClientStationCommand command, CancellationToken cancellationToken)
        {
            // Validation runs first, so an invalid command never reaches the conversion or the
            // remote call.
            UnregisterLegacyClientStationCommandValidation.Assert(command);

            var request = command.ConvertToUnregisterLegacyStationRequest();

            // Checked after the local preparation and before the network call, so a cancellation
            // at this point stops the work before the service is contacted.
            cancellationToken.ThrowIfCancellationRequested();

            var response = ProvisioningServiceProxy.UnregisterLegacyStation(command.DataServicesRootUrl, request);

            // The failure hints are joined with ", " into one warning line.
            if (!response.Succeeded)
                _logger.Warn($"Unregister legacy station failed. {response.Hints.ToLogMessageInternal(", ")}");
        }
    }
}
