/*
 * Converts an unregister-legacy-station command into a provisioning service request carrying its
 * master-station flag and station name.
 */
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Commands.Validations;

namespace Evvovik.Business.Provisioning.Extensions
{
    public static class UnregisterLegacyClientStationCommandExtensions
    {
        public static UnregisterLegacyStationRequest ConvertToUnregisterLegacyStationRequest(
            this UnregisterLegacyClientStationCommand command)
        {
            // Validation runs before any field of the command is read to build the request.
            UnregisterLegacyClientStationCommandValidation.Assert(command);

            return new UnregisterLegacyStationRequest(command.IsMasterStation, command.StationName);
        }
    }
}
