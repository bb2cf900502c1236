/*
 * Validates a legacy client station registration command through its validation class. It then
 * copies the station name, data path and master data path into a RegisterLegacyStationRequest.
 */
namespace Evvovik.Business.Provisioning.Extensions
{
	using Commands.ClientProvisioning;
	using Commands.Validations;
	using VelnoLin.Services.ProvisioningService.Contracts;

	public static class RegisterLegacyClientStationCommandExtensions
	{
		public static RegisterLegacyStationRequest ConvertToRegisterLegacyStationRequest

			(this RegisterLegacyClientStationCommand command)
		{
			// Validation runs before any command field is read for the request.
			RegisterLegacyClientStationCommandValidation.Assert(command);

			return new RegisterLegacyStationRequest
				(	command.StationName
				,	command.DataPath
				,	command.MasterDataPath
				);
		}
	}
}
