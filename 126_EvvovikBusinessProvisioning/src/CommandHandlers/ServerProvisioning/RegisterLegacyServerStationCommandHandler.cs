/*
 * Registers a legacy server station with the provisioning service. On a worker task the command is
 * validated, converted into a request and sent to the command's data services root URL. A response
 * that did not succeed becomes a ProvisioningException.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Commands.Validations;
using Evvovik.Business.Provisioning.Extensions;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class RegisterLegacyServerStationCommandHandler : IAsyncCommandHandler<RegisterLegacyServerStationCommand>
    {
        public Task HandleAsync(RegisterLegacyServerStationCommand command, CancellationToken cancellationToken)
        {
            // Because the token is passed to StartNew, a token cancelled before the task starts
            // means the work never runs. Exceptions thrown inside, including failed validation,
            // surface through the returned task.
            return Task.Factory.StartNew(() =>
            {
                DoRegisterLegacyServerStation(command, cancellationToken);
            }, cancellationToken);
        }

        private void DoRegisterLegacyServerStation(RegisterLegacyServerStationCommand command, CancellationToken cancellationToken)
        {
            RegisterLegacyServerStationCommandValidation.Assert(command);
            
            var request = command.ConvertToRegisterLegacyStationRequest();
            // This is the last cancellation point; the service call itself is not interrupted by
            // the token.
            cancellationToken.ThrowIfCancellationRequested();
            Response response = ProvisioningServiceProxy.RegisterLegacyStation(command.DataServicesRootUrl, request);
            if (response.Succeeded == false)
            {
                // The response hints go into the message, with ", " as separator, so the reason
                // for the failure travels with the exception.
                throw new ProvisioningException($"Register legacy server station failed. {LogMessageExtensions.ToLogMessageInternal(response.Hints, ", ")}");
            }
        }
    }
}
