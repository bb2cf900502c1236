/*
 * Validates a legacy server station registration command through its validation class. It then
 * copies the station name, data path and master data path into a RegisterLegacyStationRequest.
 */
namespace Evvovik.Business.Provisioning.Extensions
{
	using Commands.ServerProvisioning;
	using Commands.Validations;
	using VelnoLin.Services.ProvisioningService.Contracts;

	public static class RegisterLegacyServerStationCommandExtensions
	{
		public static RegisterLegacyStationRequest ConvertToRegisterLegacyStationRequest

			(this RegisterLegacyServerStationCommand command)
		{
			// Validation runs before any command field is read for the request.
			RegisterLegacyServerStationCommandValidation.Assert(command);

			return new RegisterLegacyStationRequest
				(	command.StationName
				,	command.DataPath
				,	command.MasterDataPath
				);
		}
	}
}
