/*
 * Registers a legacy client station with the provisioning service. On a worker task the command is
 * validated, converted into a request and sent to the command's data services root URL. A response
 * that did not succeed is turned into a ProvisioningException.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Commands.Validations;
using Evvovik.Business.Provisioning.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class RegisterLegacyClientStationCommandHandler : IAsyncCommandHandler<RegisterLegacyClientStationCommand>
    {
        public Task HandleAsync(RegisterLegacyClientStationCommand command, CancellationToken cancellationToken)
        {
            // Because the token is passed to StartNew, a token cancelled before the task starts
            // means the work never runs and the task ends cancelled. Exceptions thrown inside
            // surface through the returned task.
            return Task.Factory.StartNew(() =>
            {
                DoRegisterLegacyStation(command, cancellationToken);
            }, cancellationToken);
        }

        private void DoRegisterLegacyStation(RegisterLegacyClientStationCommand command, CancellationToken cancellationToken)
        {
            RegisterLegacyClientStationCommandValidation.Assert(command);

            var request = command.ConvertToRegisterLegacyStationRequest();
            // This is the last cancellation point; once the service call starts, the token no
            // longer interrupts it.
            cancellationToken.ThrowIfCancellationRequested();
            Response response = ProvisioningServiceProxy.RegisterLegacyStation(command.DataServicesRootUrl, request);
            if (response.Succeeded == false)
            {
                // The response hints go into the message, with ", " as separator, so the reason
                // for the failure travels with the exception.
                throw new ProvisioningException($"Register legacy client station failed. {LogMessageExtensions.ToLogMessageInternal(response.Hints, ", ")}");
            }
        }
    }
}
